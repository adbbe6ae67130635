using EvdaRen.Handlers;
using EvdaRen.Managers;
using EvdaRen.Views;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvdaRen.ViewModels
{
    /// <summary>
    /// Holds the navigation stack of content views plus the current view state and error text shown
    /// over it.
    /// </summary>
    public class ViewsManagerViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Shows, what view has to be shown
        /// </summary>
        private static List<ContentView> NavigationViewStack { get; set; } = new List<ContentView>() {
            new SlotsView()
        };
        /// <summary>
        /// The top of the stack is the last element; the stack is never left empty by the methods
        /// here.
        /// </summary>
        public ContentView CurrentView => NavigationViewStack[NavigationViewStack.Count - 1];

        private string error = "";
        /// <summary>
        /// What info shows while views are in NoData/Error state
        /// </summary>
        public string Error
        {
            get => error;
            set
            {
                error = value;
                OnPropertyChanged();
            }
        }

        private States currentState = States.Loading;
        /// <summary>
        /// "Normal", NoData", "Error", "Load" state of current view
        /// </summary>
        public States CurrentState
        {
            get => currentState;
            set
            {
                currentState = value;
                OnPropertyChanged();
            }
        }

        #region BindingProperties
        public ICommand OpenSideBarCommand => new Command<bool>(OpenSideBar);
        public ICommand GetBackCommand => new Command(GetBack);
        public ICommand ReloadCurrentViewCommand => new Command(ReloadCurrentView);
        public ICommand PushViewToStackCommand => new Command<ContentView>(PushViewToStack);
        public ICommand PushRootViewToStackCommand => new Command<ContentView>(PushRootViewToStack);

        void ReloadCurrentView()
        {
            if (CurrentView.BindingContext is IRefreshable vm)
            {
                vm.RefreshData();
            }
            // Notifies even when the view has no IRefreshable context, so the view is rebound
            // anyway.
            OnPropertyChanged("CurrentView");
        }
        /// <summary>
        /// Gives user ability to get back to previous view or, if it's the root view, quit the app
        /// </summary>
        void GetBack()
        {
            lock (_navLock)
            {
                // The root view is never popped; going back from it quits the app instead.
                if (NavigationViewStack.Count > 1)
                {
                    NavigationViewStack.RemoveAt(NavigationViewStack.Count - 1);
                    OnPropertyChanged("CurrentView");
                }
                else if (NavigationViewStack.Count == 1)
                {
                    DependencyService.Get<IAppQuit>().Quit();
                }
            }
        }
        /// <summary>
        /// Sets view State and Error message to display
        /// </summary>
        /// <param name="state">New State</param>
        /// <param name="error">New Error message, if it's Error or NoData state</param>
        public void SetState(States state, string error = null)
        {
            // A null error keeps the previous message, so switching to Normal leaves the old text
            // in place.
            if (error != null) Error = error;
            CurrentState = state;
        }

        private readonly object _navLock = new object();

        /// <summary>
        /// Opens or closes sidebar
        /// </summary>
        /// <param name="open">Open sidebar, true by default</param>
        void OpenSideBar(bool open = true)
        {
            // IsPresented is a UI property, so it is set on the main thread whatever thread calls
            // this.
            Device.BeginInvokeOnMainThread(() =>
            {
                CacheManager.MainPage.IsPresented = open;
            });
        }

        /// <summary>
        /// Pushes new view to views stack, to show it in app
        /// </summary>
        /// <param name="view">New view</param>
        public void PushViewToStack(ContentView view)
        {
            // Only one view of each type is kept: an existing one of the same type is removed and
            // the new one goes on top. A null view throws here.
            if (NavigationViewStack.Any(i => i.GetType() == view.GetType()))
            {
                NavigationViewStack.Remove(NavigationViewStack.Where(i => i.GetType() == view.GetType()).First());
            }
            NavigationViewStack.Add(view);
            OnPropertyChanged("CurrentView");
        }

        /// <summary>
        /// Pushes new view to for as root view, deleting other views from stack
        /// </summary>
        /// <param name="view">New view</param>
        public void PushRootViewToStack(ContentView view)
        {
            // Replaces the whole stack, so back navigation from the new root quits the app.
            NavigationViewStack.Clear();
            NavigationViewStack = new List<ContentView>() { view };
            OnPropertyChanged("CurrentView");
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        #endregion
    }
}
