/*
 * Code-behind for a bet-placing view: it hands the constructor argument to a LineBetPlaceViewModel
 * and passes UI events on to it. Group header taps run the view model's show/hide command, list
 * taps select or clear a coefficient, and pull-to-refresh runs the list's own refresh command.
 */
using EvdaRen.Managers;
using EvdaRen.Models;
using EvdaRen.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdaRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LineBetPlaceView : ContentView
    {
        /// <summary>
        /// The last tapped coefficient, kept so that tapping the same item again can be treated as
        /// a deselect.
        /// </summary>
        FullEventItemModel.Coefficient SelectedItem { get; set; }
        public LineBetPlaceView(object item)
        {
            InitializeComponent();

            BindingContext = new LineBetPlaceViewModel(item);
        }

        void HeaderTapped(object sender, EventArgs args)
        {
            var group = (CoefficientGroup)(sender as Button).CommandParameter;
            var vm = BindingContext as LineBetPlaceViewModel;
            vm?.ShowOrHideCommand?.Execute(group);
        }

        void CoefTapped(object sender, ItemTappedEventArgs args)
        {
            var coefficient = (sender as ListView).SelectedItem as FullEventItemModel.Coefficient;
            var vm = BindingContext as LineBetPlaceViewModel;
            if (SelectedItem != null)
            {
                // A different item moves the selection to it. The same item clears the selection
                // here, in the view model and in the ListView, which removes its highlight.
                if (SelectedItem != coefficient)
                {
                    SelectedItem = coefficient;
                    vm.SelectedCoef = coefficient;
                }
                else
                {
                    SelectedItem = null;
                    vm.SelectedCoef = null;
                    (sender as ListView).SelectedItem = null;
                }
            }
            else
            {
                SelectedItem = coefficient;
                vm.SelectedCoef = coefficient;
            }
        }

        void Refreshing(object sender, EventArgs e)
        {
            var list = (ListView)sender;
            list.RefreshCommand?.Execute(null);
            // This is called as soon as Execute returns, so the refresh indicator stops then.
            list.EndRefresh();
        }
    }
}
