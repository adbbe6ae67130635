/*
 * Binds the bet slip to the cached cart and relays remove-button taps and list pull-to-refresh to
 * commands.
 */
using EvdaRen.Managers;
using static EvdaRen.Models.CartModel;
using EvdaRen.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdaRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BetslipView : ContentView
    {
        public BetslipView()
        {
            InitializeComponent();
            BindingContext = CacheManager.Cart;
        }

        private void RemoveBet(object sender, EventArgs args)
        {
            Bet bet = (Bet)((Button)sender).CommandParameter;

            // If the context is not a BetslipViewModel, model is null and the tap does nothing.
            BetslipViewModel model = BindingContext as BetslipViewModel;

            model?.RemoveBetCommand?.Execute(bet);
        }

        private void Refreshing(object sender, EventArgs e)
        {
            var listView = sender as ListView;
            listView.RefreshCommand?.Execute(null);
            // Ends the refresh indicator as soon as the command returns.
            listView.EndRefresh();
        }
    }
}
