/*
 * Shows alerts, confirmation dialogs and toasts by queuing each call on the main thread, so
 * callers on any thread can use it. Only the confirmation returns a result, through a task.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvdaRen.Handlers
{
    internal static class MessageHandler
    {
        public static void DisplayInfo(string infoName, string infoDesc)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.DisplayAlert(infoName, infoDesc, "OK");
            });
        }

        public static void DisplayErrorDescOnly(string errorDesc)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.DisplayAlert(Resources.AppResources.error, errorDesc, "OK");
            });
        }

        /// <summary>
        /// The TaskCompletionSource carries the main-thread dialog result back to the caller. The
        /// returned task completes with true for the confirm button or false for the deny button
        /// once the user answers.
        /// </summary>
        public static Task<bool> DisplayConfirmation(string dialogName, string dialogDesc, string confirmLabel, string denyLabel)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            Device.BeginInvokeOnMainThread(async () =>
            {
                bool result = await Application.Current.MainPage.DisplayAlert(dialogName, dialogDesc, confirmLabel, denyLabel);
                tcs.SetResult(result);
            });
            return tcs.Task;
        }

        public static void DisplayToast(string info)
        {
            // This needs an IToast registered on each platform. A toast is shown from the main
            // thread, as Android requires.
            Device.BeginInvokeOnMainThread(() => DependencyService.Get<IToast>().ShowToast(info));
        }
    }
}
