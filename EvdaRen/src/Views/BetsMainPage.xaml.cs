/*
 * Master-detail page code-behind that runs the cart's RefreshEventsCountCommand on construction
 * and exposes RefreshData to reload cart and user data.
 */
using EvdaRen.Managers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdaRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BetsMainPage : MasterDetailPage
    {
        public BetsMainPage()
        {
            InitializeComponent();

            // If no command is assigned yet, the null-conditional call skips it without throwing.
            CacheManager.Cart.RefreshEventsCountCommand?.Execute(null);
        }

        public void RefreshData()
        {
            CacheManager.Cart.RefreshData();
            CacheManager.UserData.RefreshData();
        }
    }
}
