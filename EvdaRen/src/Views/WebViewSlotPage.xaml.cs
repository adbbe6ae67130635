/*
 * Hosts a slot web view in full screen, with a view model built from the passed object; the back
 * press restores portrait orientation and normal screen, then navigates to the previous page.
 */
using System;
using EvdaRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdaRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewSlotPage : ContentPage
    {
        public WebViewSlotPage(Object obj)
        {
            InitializeComponent();
            // Full screen is switched on here and switched off only in the back handler.
            DependencyService.Get<IFullScreenManager>().ToggleFullScreen(true);
            BindingContext = new NewSlotsWebViewViewModel(obj);
        }

        protected override bool OnBackButtonPressed()
        {
            DependencyService.Get<IOrientationService>().Portrait();
            DependencyService.Get<IFullScreenManager>().ToggleFullScreen(false);
            EvdaRen.Handlers.NavigationHandler.NavigateToPreviousPage();
            return base.OnBackButtonPressed();
        }
    }
}
