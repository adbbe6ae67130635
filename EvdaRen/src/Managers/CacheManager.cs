/*
 * Holds app-wide pages and view models in Application.Current.Resources under fixed keys, creating
 * each one lazily on first access. Each Lazy field defers to GetResource. An instance already
 * declared in the application resources under that key is reused; otherwise a new one is built and
 * stored there, so XAML and code share the same object.
 */
using System;
using EvdaRen.ViewModels;
using EvdaRen.Views;
using Xamarin.Forms;

namespace EvdaRen.Managers
{
    internal static class CacheManager
    {
        /// <summary>
        /// Each Lazy caches its first result, so a later replacement of the resources entry is not
        /// seen through these properties.
        /// </summary>
        private static Lazy<BetsMainPage> _mainPage = new Lazy<BetsMainPage>(()=>GetResource<BetsMainPage>("mainPage"));
        private static Lazy<WebSitePage> _webSitePage = new Lazy<WebSitePage>(() => GetResource<WebSitePage>("webSitePage"));
        private static Lazy<BetslipViewModel> _cart = new Lazy<BetslipViewModel>(()=> GetResource<BetslipViewModel>("cart"));
        private static Lazy<NavigationViewModel> _navigation =new Lazy<NavigationViewModel>(()=> GetResource<NavigationViewModel>("navigation"));
        private static Lazy<ViewsManagerViewModel> _views = new Lazy<ViewsManagerViewModel>(()=> GetResource<ViewsManagerViewModel>("viewsManager"));
        private static Lazy<UserCredentialsViewModel> _userData = new Lazy<UserCredentialsViewModel>(()=> GetResource<UserCredentialsViewModel>("userCredentials"));
        private static Lazy<AppUpdateViewModel> _updater = new Lazy<AppUpdateViewModel>(()=> GetResource<AppUpdateViewModel>("updateManager"));
        private static Lazy<ChangePasswordViewModel> _passwordChanger = new Lazy<ChangePasswordViewModel>(()=> GetResource<ChangePasswordViewModel>("changePassword"));
        private static Lazy<EditUserInformationViewModel> _userInfoChanger = new Lazy<EditUserInformationViewModel>(()=> GetResource<EditUserInformationViewModel>("userInfoChange"));
        private static Lazy<NewSlotsViewModel> _newSlots = new Lazy<NewSlotsViewModel>(()=> GetResource<NewSlotsViewModel>("newSlots"));
        private static Lazy<WebSiteViewModel> _webSite = new Lazy<WebSiteViewModel>(() => GetResource<WebSiteViewModel>("webSite"));
       

        public static BetsMainPage MainPage => _mainPage.Value;
        public static WebSitePage WebSitePage => _webSitePage.Value;
        public static BetslipViewModel Cart => _cart.Value;
        public static UserCredentialsViewModel UserData => _userData.Value;
        public static AppUpdateViewModel Updater => _updater.Value;
        public static ChangePasswordViewModel PasswordChanger => _passwordChanger.Value;
        public static NavigationViewModel Navigation => _navigation.Value;
        public static ViewsManagerViewModel Views => _views.Value;
        public static EditUserInformationViewModel UserInfoChanger => _userInfoChanger.Value;
        public static NewSlotsViewModel NewSlots => _newSlots.Value;
        public static WebSiteViewModel WebSite => _webSite.Value;
        

        /// <summary>
        /// When the key is absent, T needs a public parameterless constructor. The cast throws
        /// InvalidCastException if the stored resource has another type. For example,
        /// GetResource&lt;BetslipViewModel&gt;("cart") with no "cart" entry creates one and stores
        /// it, and later calls with "cart" return that same object.
        /// </summary>
        public static T GetResource<T>(string name) where T : class
        {
            return Application.Current.Resources.ContainsKey(name) ? (T)Application.Current.Resources[name] : (T)(Application.Current.Resources[name] = Activator.CreateInstance<T>());
        }
    }
}
