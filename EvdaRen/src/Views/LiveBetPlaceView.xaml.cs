/*
 * Code-behind for a live bet view: it builds its view model from the passed item, forwards group
 * header taps to the view model's show/hide command, and keeps coefficient selection in step with
 * the view model. Tapping the selected coefficient again clears it.
 */
using EvdaRen.Models;
using EvdaRen.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdaRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LiveBetPlaceView : ContentView
	{
        /// <summary>
        /// Local copy of the view model's SelectedCoef, used to tell a repeat tap from a new one.
        /// </summary>
        private Models.FullEventItemModel.Coefficient SelectedItem { get; set; }

		public LiveBetPlaceView (object item)
		{
			InitializeComponent ();
            this.BindingContext = new LiveBetPlaceViewModel(item);
        }

        private void HeaderTapped(object sender, EventArgs args)
        {
            // CommandParameter must hold a CoefficientGroup, or the cast throws.
            var group = (CoefficientGroup)((Button)sender).CommandParameter;
            (this.BindingContext as LiveBetPlaceViewModel)?.ShowOrHideCommand?.Execute(group);
        }

        private void CoefTapped(object sender, ItemTappedEventArgs args)
        {
            var coefficient = (sender as ListView).SelectedItem as FullEventItemModel.Coefficient;
            var model = this.BindingContext as LiveBetPlaceViewModel;

            if (SelectedItem != null)
            {
                if (SelectedItem != coefficient)
                {
                    SelectedItem = coefficient;
                    model.SelectedCoef = coefficient;
                }
                else
                {
                    // Second tap on the same coefficient clears the local copy, the view model and
                    // the list highlight.
                    SelectedItem = null;
                    model.SelectedCoef = null;
                    (sender as ListView).SelectedItem = null;
                }
            }
            else
            {
                SelectedItem = coefficient;
                model.SelectedCoef = coefficient;
            }
        }

        void Refreshing(Object sender, EventArgs e)
        {
            var list = sender as ListView;
            list.RefreshCommand?.Execute(null);
            // Runs right after Execute returns, so the spinner stops even if the command's work is
            // still running.
            list.EndRefresh();
        }
	}
}
