/*
 * Binds the view to CacheManager.NewSlots; on pull-to-refresh, it runs the list's refresh command
 * and then clears the refreshing state.
 */
using System;
using EvdaRen.Managers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdaRen.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SlotsView : ContentView
    {

        public SlotsView()
        {
            InitializeComponent();
            BindingContext = CacheManager.NewSlots;
        }

        void Refreshing(object sender, EventArgs e)
        {
            var listView = sender as ListView;

            listView.RefreshCommand?.Execute(null);
            // This runs once Execute returns, even when RefreshCommand is null, so the indicator
            // never stays on.
            listView.EndRefresh();
        }

    }
}
