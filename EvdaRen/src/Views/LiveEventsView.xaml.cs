/*
 * Shows live events for the given item by binding to a view model built from it, and forwards a
 * list's pull-to-refresh to that list's refresh command.
 */
using EvdaRen.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdaRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LiveEventsView : ContentView
    {
        public LiveEventsView(object item)
        {
            InitializeComponent();
            BindingContext = new LiveEventsViewModel(item);
        }

        void Refreshing(object sender, System.EventArgs e)
        {
            ListView list = sender as ListView;
            list.RefreshCommand?.Execute(null);
            // The refreshing state is cleared as soon as Execute returns, whether or not the
            // command has set one.
            list.EndRefresh();
        }
    }
}
