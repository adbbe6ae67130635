/*
 * Code-behind for an operation-history view that creates its own view model and passes button taps
 * and list pull-to-refresh on to that view model's commands.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvdaRen.ViewModels;
using EvdaRen.Settings;
using EvdaRen.Converters;
using EvdaRen.Models;
using EvdaRen.Controls;
using EvdaRen.Helpers;

namespace EvdaRen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OperationsHistoryView : ContentView
	{
		public OperationsHistoryView ()
		{
			InitializeComponent ();
			BindingContext = new OperationHistoryPageViewModel ();
		}

		void RemoveOperation(object sender, EventArgs args) {
			// The button's CommandParameter is expected to hold the row's OperationItemModel.
			var operation = (OperationItemModel)((Button)sender).CommandParameter;
			var vm = this.BindingContext as OperationHistoryPageViewModel;
			vm?.RemoveOperationCommand?.Execute(operation);
		}

		void Refreshing (object sender, EventArgs e)
		{
			ListView listView = sender as ListView;
			listView.RefreshCommand?.Execute(null);
			// Ends the refresh indicator once Execute returns.
			listView.EndRefresh ();
		}
	}
}
