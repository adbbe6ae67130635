/*
 * Xamarin.Forms page that binds to the cached views object and sends hardware back presses to the
 * app's navigation handler.
 */
using EvdaRen.Controls;
using EvdaRen.Handlers;
using EvdaRen.ViewModels;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdaRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
            BindingContext = Managers.CacheManager.Views;
        }
        protected override bool OnBackButtonPressed()
        {
            Handlers.NavigationHandler.NavigateToPreviousView();
            // Returning true marks the press handled, so the platform's default back action does
            // not also run.
            return true;
        }
    }
}
