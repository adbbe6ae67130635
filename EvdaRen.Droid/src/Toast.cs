using Android.App;
using Android.Widget;
using EvdaRen.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(EvdaRen.Droid.Toast))]
namespace EvdaRen.Droid
{

    /// <summary>
    /// Android Toast class.
    /// </summary>
    public class Toast : IToast
    {
        /// <summary>
        /// Show toast.
        /// </summary>
        /// <param name="message">Toast message.</param>
        public void ShowToast(string message)
        {
            global::Android.Widget.Toast.MakeText(Application.Context, message, ToastLength.Short).Show();
        }
    }
}
