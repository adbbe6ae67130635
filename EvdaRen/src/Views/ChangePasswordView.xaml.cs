using EvdaRen.Managers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdaRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordView : ContentView
    {
        /// <summary>
        /// Entries write into the shared CacheManager.PasswordChanger. They are bound
        /// OneWayToSource, so a new view pushes its empty texts and clears passwords left from an
        /// earlier visit.
        /// </summary>
        public ChangePasswordView()
        {
            InitializeComponent();
            // Must follow InitializeComponent so the XAML bindings resolve against this shared
            // model.
            BindingContext = CacheManager.PasswordChanger;
        }

    }
}
