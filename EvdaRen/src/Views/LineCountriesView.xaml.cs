/*
 * Builds the view's UI, binds it to a view model made from the given item, and on refresh runs the
 * list's refresh command.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvdaRen.ViewModels;
using EvdaRen.Converters;

namespace EvdaRen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LineCountriesView : ContentView
	{
        public LineCountriesView (object item)
		{
            InitializeComponent();
            BindingContext = new LineCountriesDataViewModel(item);
        }

        private void Refreshing(object sender, EventArgs e)
        {
            var listView = sender as ListView;
            listView.RefreshCommand?.Execute(null);
            // Ends the refresh indicator as soon as the command returns, even when no command is
            // set.
            listView.EndRefresh();
        }
    }
}
