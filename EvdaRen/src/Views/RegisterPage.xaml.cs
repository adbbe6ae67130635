using EvdaRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdaRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : ContentPage
    {
        /// <summary>
        /// Pushed modally from the login page. It has its own AuthViewModel: the phone and
        /// password typed here are the ones the model signs in with after registering. The cancel
        /// button overrides its context with CacheManager.Navigation to pop the modal page.
        /// </summary>
        public RegisterPage()
        {
            InitializeComponent();
            BindingContext = new AuthViewModel();
        }
    }
}
