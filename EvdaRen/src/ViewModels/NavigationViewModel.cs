/*
 * Supplies the commands and menu data bound by the app's navigation chrome: the side drawer
 * groups, the bottom bar buttons and the header shortcuts. Each command wraps a private method
 * that checks the type of NavigationHandler's current view and navigates only when it differs;
 * drawer entries also close the side bar. The bottom bar position lives in navMainItemIndex. The
 * home methods set it before navigating, and NavigateMainButtons looks it up in MainButtonCommands
 * to rerun that home. Every command and collection property here builds a new object on each read.
 */
using EvdaRen.Handlers;
using EvdaRen.Managers;
using EvdaRen.Models;
using EvdaRen.Resources;
using EvdaRen.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvdaRen.ViewModels {
    /// <summary>
    /// Implements INotifyPropertyChanged only to announce NavMainItemIndex changes, and it raises
    /// those as a change of every property.
    /// </summary>
    internal class NavigationViewModel : INotifyPropertyChanged {
        /// <summary>
        /// Read by NavigateMainButtons as a key into MainButtonCommands, whose keys are 0 to 3.
        /// </summary>
        private int navMainItemIndex = 0;

        /// <summary>
        /// Colour swap table keyed by the hex string to replace, with its replacement as the value.
        /// SvgDictNormal holds the reverse pair, so applying one and then the other restores the
        /// first colour. A new dictionary is built on every read.
        /// </summary>
        public Dictionary<String, string> SvgDictHighlight => new Dictionary<string, string>() {
            { "ffffff", "ffd700" }
        };
        public Dictionary<String, string> SvgDictNormal => new Dictionary<string, string>() {
            { "ffd700", "ffffff" }
        };

        // Navigation Drawer items Group1
        public ObservableCollection<NavigationGroup> SideMenuNavButtons {
            get {
                // Built afresh on each read, so every get yields new groups, items and Command
                // instances, and the platform check runs again.
                ObservableCollection<NavigationGroup> menuGroups = new ObservableCollection<NavigationGroup>();

                // Each item pairs a localized name, the command run on tap and an embedded SVG
                // resource path. In this group only the logout item sets a Color.
                NavigationGroup personalGroup = new NavigationGroup(new List<NavigationItem>() {
                    new NavigationItem() { Name = AppResources.userInfo,     Command = new Command(ProfilePage),             ResourceString = "resource://EvdaRen.Assets.SideMenu.userInformation.svg"},
                    new NavigationItem() { Name = AppResources.withdraw,     Command = new Command(WithdrawPage),            ResourceString = "resource://EvdaRen.Assets.SideMenu.withdrawalMoney.svg"},
                    new NavigationItem() { Name = AppResources.betsHistory,  Command = new Command(BetsHistoryPage),         ResourceString = "resource://EvdaRen.Assets.SideMenu.betsHistory.svg"},
                    new NavigationItem() { Name = AppResources.moneyHistory, Command = new Command(OperationsHistoryPage),    ResourceString = "resource://EvdaRen.Assets.SideMenu.historyOperations.svg"},
                    new NavigationItem() { Name = AppResources.changePassword, Command = new Command(ChangePasswordPage),    ResourceString = "resource://EvdaRen.Assets.SideMenu.changePassword.svg"},
                    new NavigationItem() { Name = AppResources.logout,       Command = new Command(Logout),
                    Color = Color.FromRgb(255, 238, 0),                     ResourceString = "resource://EvdaRen.Assets.SideMenu.logout.svg"},

            }) {
                    GroupName = AppResources.personalView
                };
                // Add group
                menuGroups.Add(personalGroup);

                // Navigation Drawer items Group2
                NavigationGroup infoGroup = new NavigationGroup(new List<NavigationItem>() {
                    new NavigationItem() { Name = AppResources.updateApp, Command = new Command(UpdateApp), Color = Color.FromRgb(255, 238, 0), ResourceString = "resource://EvdaRen.Assets.SideMenu.update.svg"},
                    new NavigationItem() { Name = AppResources.rules,     Command = new Command(RulesPage), Color = Color.FromRgb(255, 238, 0), ResourceString = "resource://EvdaRen.Assets.SideMenu.rules.svg"},
                    new NavigationItem() {Name = AppResources.support,    Command = new Command(OpenJivo), Color = Color.FromRgb(255, 238, 0), ResourceString = "resource://EvdaRen.Assets.SideMenu.support.svg",
                        IsVisible = DependencyService.Get<IAppInfo>().GetPlatform() != "iOS"
                    },
                }) {
                    // When IAppInfo reports the platform as "iOS", this whole group is hidden and
                    // so is the support item inside it. Showing support there would need both
                    // flags changed.
                    GroupName = AppResources.info,
                    IsVisible = DependencyService.Get<IAppInfo>().GetPlatform() != "iOS"
                };
                // Add group
                menuGroups.Add(infoGroup);

                return menuGroups;
            }
        }

        public int NavMainItemIndex {
            get => navMainItemIndex;
            set {
                navMainItemIndex = value;

                // An empty property name tells listeners that every property changed. Bindings
                // then re-read all of them, including SideMenuNavButtons and MainButtonCommands,
                // which are rebuilt on that read.
                OnPropertyChanged("");
            }
        }

        // Bottom Navigation Bar items
        public Dictionary<int, ICommand> MainButtonCommands => new Dictionary<int, ICommand>() {
            { 0, new Command(SlotsHome) },
            { 1, new Command(LiveHome) },
            { 2, new Command(LineHome) },
            { 3, new Command(CartHome) },
        };

        /// <summary>
        /// Runs the command stored for the current NavMainItemIndex.
        /// </summary>
        public ICommand NavigateMainButtonsCommand => new Command(NavigateMainButtons);

        /// <summary>
        /// The header logo runs LineHome, which also sets NavMainItemIndex before navigating.
        /// </summary>
        public ICommand LogoLineNavigationCommand => new Command(LineHome);

        public ICommand CartBetsHistoryNavigationCommand => new Command(BetsHistoryPage);

        public ICommand BalanceProfileNavigationCommand => new Command(ProfilePage);

        public ICommand RulesPageCommand => new Command(RulesPage);
        public ICommand EditUserInfoPageCommand => new Command(EditUserInfoPage);
        public ICommand NavigateBackCommand => new Command(NavigateBack);
        public ICommand NavigateToPreviousViewCommand => new Command(NavigateToPreviousView);

        /// <summary>
        /// A generic Command, so the bound parameter must be a SearchType; it is passed on to
        /// SearchView.
        /// </summary>
        public ICommand NavigateToSearchCommand => new Command<SearchType>(NavigateToSearch);

        // Logout
        private void Logout(object obj) {
            // The confirmation dialog and everything after it run on the main thread, and Logout
            // returns before the user answers.
            Device.BeginInvokeOnMainThread(async () => {
                var result = await MessageHandler.DisplayConfirmation(AppResources.logoutName, AppResources.logoutDesc, AppResources.confirm, AppResources.cancel);
                // On cancel nothing changes. On confirm, background tasks are stopped before the
                // logout request is awaited; only then is the drawer closed and LoginPage shown.
                if (result) {
                    // Stop all tasks and clear task manager cache
                    TaskManager.Instance.StopAllTasks();
                    // Logout & clear cookies
                    await ApiHandler.Instance.LogoutAsync();
                    // Close menu
                    CacheManager.MainPage.IsPresented = false;
                    // Navigate to Login
                    NavigationHandler.NavigateToPage(new LoginPage());
                }
            });
        }

        private void NavigateMainButtons() {
            // The dictionary indexer throws KeyNotFoundException for any index with no entry. The
            // null check only covers a stored null.
            MainButtonCommands[NavMainItemIndex]?.Execute(null);
        }

        // Search support

        private void NavigateToSearch(SearchType type) {
            // Skips navigation when SearchView is already current, so a repeated tap does nothing.
            // The type becomes the last navigation argument.
            if (NavigationHandler.GetCurrentView().GetType() != typeof(SearchView))
                NavigationHandler.NavigateToView(typeof(SearchView), true, false, null, null, type);
        }

        #region Navigate methods

        /// <summary>
        /// Opens UserInformation unless it is already current, then closes the side bar in either
        /// case. The other drawer methods below follow this same check-then-close pattern with
        /// their own view types.
        /// </summary>
        public void ProfilePage() {
            if (NavigationHandler.GetCurrentView().GetType() != typeof(UserInformation)) {
                NavigationHandler.NavigateToView(typeof(UserInformation), false);
            }
            NavigationHandler.OpenSideBar(false);
        }

        private void WithdrawPage() {
            if (NavigationHandler.GetCurrentView().GetType() != typeof(WithdrawalView)) {
                NavigationHandler.NavigateToView(typeof(WithdrawalView), false);
            }
            NavigationHandler.OpenSideBar(false);
        }

        private void BetsHistoryPage() {
            if (NavigationHandler.GetCurrentView().GetType() != typeof(BetsHistory)) {
                NavigationHandler.NavigateToView(typeof(BetsHistory), true);
            }
            NavigationHandler.OpenSideBar(false);
        }

        public void OperationsHistoryPage() {
            if (NavigationHandler.GetCurrentView().GetType() != typeof(OperationsHistoryView)) {
                NavigationHandler.NavigateToView(typeof(OperationsHistoryView), false);
            }
            NavigationHandler.OpenSideBar(false);
        }

        /// <summary>
        /// Same pattern as the other drawer methods, except the side bar is closed before the view
        /// check rather than after it.
        /// </summary>
        public void ChangePasswordPage() {
            NavigationHandler.OpenSideBar(false);
            if (NavigationHandler.GetCurrentView().GetType() != typeof(ChangePasswordView)) {
                NavigationHandler.NavigateToView(typeof(ChangePasswordView), false);
            }
        }

        private void RulesPage() {
            if (NavigationHandler.GetCurrentView().GetType() != typeof(FlatPageView)) {
                NavigationHandler.NavigateToView(typeof(FlatPageView), true);
            }
            NavigationHandler.OpenSideBar(false);
        }

        /// <summary>
        /// Each home method first stores its bottom bar index, which raises a change of every
        /// property, and then navigates only if its view is not current. For example, CartHome
        /// stores 3, so a later NavigateMainButtons runs CartHome again.
        /// </summary>
        private void LineHome() {
            NavMainItemIndex = 0;

            if (NavigationHandler.GetCurrentView().GetType() != typeof(LineSportsView))
                NavigationHandler.NavigateToView(typeof(LineSportsView), true, true);
        }
        private void LiveHome() {
            NavMainItemIndex = 1;

            if (NavigationHandler.GetCurrentView().GetType() != typeof(LiveSportsView))
                NavigationHandler.NavigateToView(typeof(LiveSportsView), true, true);
        }
        private void SlotsHome() {
            NavMainItemIndex = 0;

            if (NavigationHandler.GetCurrentView().GetType() != typeof(SlotsView))
                NavigationHandler.NavigateToView(typeof(SlotsView), false, true);
        }
        private void CartHome() {
            NavMainItemIndex = 3;

            // The cart view also receives the cart's RefreshCartCommand as a navigation argument.
            if (NavigationHandler.GetCurrentView().GetType() != typeof(BetslipView))
                NavigationHandler.NavigateToView(typeof(BetslipView), true, false, CacheManager.Cart.RefreshCartCommand);
        }

        /// <summary>
        /// Pushes a new EditUserInformationPage on each call, with no current-view check.
        /// </summary>
        private void EditUserInfoPage() {
            NavigationHandler.PushToPage(new EditUserInformationPage(), false);
        }

        /// <summary>
        /// Support entry of the info group, using the same check-then-close pattern with
        /// JivoPageView.
        /// </summary>
        private void OpenJivo() {
            if (NavigationHandler.GetCurrentView().GetType() != typeof(JivoPageView)) {
                NavigationHandler.NavigateToView(typeof(JivoPageView), false);
            }
            NavigationHandler.OpenSideBar(false);
        }

        #endregion

        #region Property changed

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no argument is given, but
        /// NavMainItemIndex passes an empty string instead.
        /// </summary>
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "") {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Both back methods only forward to NavigationHandler, which decides the view they return
        /// to.
        /// </summary>
        private void NavigateBack() {
            NavigationHandler.GetBack();
        }

        private void NavigateToPreviousView() {
            NavigationHandler.NavigateToPreviousView();
        }

        /// <summary>
        /// Runs the shared updater's check only if that command exists, passing false as its
        /// parameter.
        /// </summary>
        private void UpdateApp() {
            CacheManager.Updater.CheckAppUpdateCommand?.Execute(false);
        }
    }
}
