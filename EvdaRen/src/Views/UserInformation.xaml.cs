/*
 * A compiled XAML content view whose bindings read from the user data cached in CacheManager.
 */
using EvdaRen.Managers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvdaRen.Helpers;
using EvdaRen.ViewModels;

namespace EvdaRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserInformation : ContentView
    {
        public UserInformation()
        {
            InitializeComponent();
            // Bound once, at construction; if CacheManager.UserData is later replaced, this view
            // keeps the earlier object.
            this.BindingContext = CacheManager.UserData;
        }
    }
}
