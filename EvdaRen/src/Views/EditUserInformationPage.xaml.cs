/*
 * Builds the page from its compiled XAML and binds it to the object in
 * CacheManager.UserInfoChanger.
 */
using EvdaRen.ViewModels;
using EvdaRen.Managers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdaRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditUserInformationPage : ContentPage
    {
        public EditUserInformationPage()
        {
            InitializeComponent();
            // Every binding in the page's XAML resolves against this object.
            BindingContext = CacheManager.UserInfoChanger;
        }
    }
}
