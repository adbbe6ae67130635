/*
 * Builds a search panel whose binding context is a view model for the given search type, and
 * handles pull-to-refresh by running the list's refresh command.
 */
using System;
using System.Runtime.CompilerServices;
using EvdaRen.Helpers;
using EvdaRen.ViewModels;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdaRen.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class SearchView : ContentView
	{
		public SearchView(SearchType type)
		{
			InitializeComponent ();
            BindingContext = new SearchViewModel(type);
		}

        private void Refreshing(object sender, EventArgs e)
        {
            var listView = sender as ListView;
            listView.RefreshCommand?.Execute(null);
            // Ends the refreshing state as soon as the command call returns, so the
            // pull-to-refresh indicator disappears.
            listView.EndRefresh();
        }
    }
}
