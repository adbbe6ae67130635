/*
 * Drives navigation at two levels: whole pages through Application.Current.MainPage and its
 * navigation stack, and content views through the shared ViewsManagerViewModel taken from
 * CacheManager. Page and view pushes are queued on the main thread. NavigateToView first runs
 * state changes and an optional command on a background task, then builds the view through
 * InstanceManager.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using EvdaRen.Managers;
using EvdaRen.ViewModels;
using Xamarin.Forms;

namespace EvdaRen.Handlers
{
    internal static class NavigationHandler
    {
        //класс по которому навигируем
        private static ViewsManagerViewModel ViewsManager => CacheManager.Views;

        public static ContentView GetCurrentView()
        {
            return ViewsManager.CurrentView;
        }

        /// <summary>
        /// Replaces the whole root page, dropping any existing navigation stack, and hides the bar
        /// and back button on the new page.
        /// </summary>
        public static void NavigateToPage(Page page)
        {
            Device.BeginInvokeOnMainThread(()=>{
                NavigationPage.SetHasNavigationBar(page, false);
                NavigationPage.SetHasBackButton(page, false);
                Application.Current.MainPage = new NavigationPage(page);
            });
        }

        /// <summary>
        /// Being async void, this cannot be awaited by callers, and its exceptions do not reach
        /// them. The view is created only after the background task finishes, so the state is set
        /// first. With shouldBeLoading true the order is Normal, then the command, then Loading.
        /// </summary>
        public static async void NavigateToView(Type type, bool shouldBeLoading = true, bool isRoot = false, ICommand command = null, object commandParameter = null, params object[] args)
        {
            await Task.Run(()=> {
                ChangeCurrentViewState(States.Normal);

                command?.Execute(commandParameter);

                if (shouldBeLoading)
                {
                    ChangeCurrentViewState(States.Loading);
                }
            });

            Device.BeginInvokeOnMainThread(() =>
            {
                // FindOrCreate always builds a fresh instance, replacing any earlier view of this
                // type.
                var view = InstanceManager.Instance.FindOrCreate(type, args);

                if(isRoot)
                    ViewsManager.PushRootViewToStackCommand?.Execute(view);
                else
                    ViewsManager.PushViewToStackCommand?.Execute(view);
            });
        }

        /// <summary>
        /// Pushes modally, so GetBack is the matching pop; NavigateToPreviousPage pops the ordinary
        /// stack instead.
        /// </summary>
        public static void PushToPage(Page page, bool hasBackButton = false)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                NavigationPage.SetHasNavigationBar(page, false);
                NavigationPage.SetHasBackButton(page, hasBackButton);
                await (Application.Current.MainPage)?.Navigation?.PushModalAsync(new NavigationPage(page));
            });
        }

        public static void GetBack()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                (Application.Current.MainPage)?.Navigation?.PopModalAsync();
            });
        }

        public static void NavigateToPreviousPage()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await (Application.Current.MainPage)?.Navigation?.PopAsync();
            });
        }

        /// <summary>
        /// Runs on the calling thread and sets Loading around the back command, then returns to
        /// Normal.
        /// </summary>
        public static void NavigateToPreviousView()
        {
            ChangeCurrentViewState(States.Loading);
            ViewsManager.GetBackCommand?.Execute(null);
            ChangeCurrentViewState(States.Normal);
        }

        public static void ChangeCurrentViewState(States state, string error = null)
        {
            // Returns early when the state is unchanged, so no SetState call is made. The state is
            // set at once, so back-to-back calls (Loading, then Normal) apply in order.
            if (ViewsManager.CurrentState == state) return;
            if(error != null)
                ViewsManager.SetState(state, error);

            ViewsManager.SetState(state, null);
        }

        #region SideBar
        public static async void OpenSideBar(bool open = true)
        {
            await Task.Run(() => {
                ViewsManager.OpenSideBarCommand?.Execute(open);
            });
        }
        #endregion
    }
}
