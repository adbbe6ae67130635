/*
 * Side menu page that loads its XAML layout and, on a list item tap, runs the tapped
 * NavigationItem's command.
 */
using EvdaRen.Managers;
using EvdaRen.Models;
using EvdaRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;

namespace EvdaRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SideMenuPage : ContentPage
    {
        public SideMenuPage()
        {
            InitializeComponent();
        }

        void ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as NavigationItem;
            // Taps on items that are not NavigationItem, or that have no Command, do nothing; the
            // command always gets a null parameter.
            item?.Command?.Execute(null);
        }
    }
}
