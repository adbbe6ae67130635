/*
 * Code-behind for a bets-history view that binds a new BetsHistoryViewModel and passes
 * group-header taps and pull-to-refresh gestures on to commands.
 */
using System;
using EvdaRen.Models;
using EvdaRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdaRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BetsHistory : ContentView
    {
        public BetsHistory()
        {
            InitializeComponent();
            BindingContext = new BetsHistoryViewModel();
        }

        private void HeaderTapped(object sender, EventArgs args)
        {
            // The header button's CommandParameter carries the group to expand or collapse.
            BetsHistoryEventGroup betGroup = (BetsHistoryEventGroup)((Button)sender).CommandParameter;
            (BindingContext as BetsHistoryViewModel)?.ShowOrHideCommand?.Execute(betGroup);
        }

        private void Refreshing(object sender, EventArgs e)
        {
            var list = sender as ListView;
            list.RefreshCommand?.Execute(null);
            // EndRefresh runs right after Execute returns, so the refresh indicator stops once the
            // command's synchronous part finishes.
            list.EndRefresh();
        }
    }
}
