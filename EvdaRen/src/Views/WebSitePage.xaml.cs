/*
 * Shows a web view bound to the cached WebSite view model, hiding it and flagging busy while a
 * page loads, then revealing it when loading ends.
 */
using EvdaRen.Handlers;
using EvdaRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdaRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebSitePage : ContentPage
    {
        public WebSitePage()
        {
            InitializeComponent();
            BindingContext = Managers.CacheManager.WebSite;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the hardware back button does not
            // leave this page.
            return true;
        }

        private void Navigating(object sender, WebNavigatingEventArgs e)
        {
            // Zero opacity keeps the loading page hidden until Navigated sets it back to 1.
            webView.Opacity = 0;
            (BindingContext as WebSiteViewModel)?.ToggleBusyCommand?.Execute(true);
        }

        private void Navigated(object sender, WebNavigatedEventArgs e)
        {
            webView.Opacity = 1;
            (BindingContext as WebSiteViewModel)?.ToggleBusyCommand?.Execute(false);
        }
    }
}
