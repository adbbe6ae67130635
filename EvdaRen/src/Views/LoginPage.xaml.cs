using EvdaRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdaRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Start page when no session is saved, and the page logout returns to. Each page gets its
        /// own AuthViewModel, so the entries start empty.
        /// </summary>
        public LoginPage()
        {
            InitializeComponent();
            BindingContext = new AuthViewModel();
        }
    }
}
