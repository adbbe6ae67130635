/*
 * Builds a view bound to a LineTournamentsDataViewModel made from the given item, and answers a
 * list's pull-to-refresh by running its refresh command and then ending the refresh indicator.
 */
using EvdaRen.Helpers;
using EvdaRen.Managers;
using EvdaRen.Models;
using EvdaRen.ViewModels;

using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdaRen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LineTournamentsView : ContentView
	{
        public LineTournamentsView(object item)
		{
			InitializeComponent ();
            BindingContext = new LineTournamentsDataViewModel(item);
        }

        private void Refreshing(object sender, EventArgs e)
        {
            var list = sender as ListView;
            // If no command is bound, nothing runs, but the refresh indicator is still ended
            // below.
            list.RefreshCommand?.Execute(null);
            list.EndRefresh();
        }
    }
}
