/*
 * Shows the given item through a view model bound as context, and handles pull-to-refresh by
 * running the list's refresh command.
 */
using System;
using EvdaRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdaRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LineMatchesView : ContentView
    {
        public LineMatchesView(object item)
        {
            InitializeComponent();
            BindingContext = new LineMatchesDataViewModel(item);
        }

        void Refreshing(object sender, EventArgs e)
        {
            var listview = sender as ListView;
            listview.RefreshCommand?.Execute(null);
            // The refresh indicator stops as soon as Execute returns, even if the command's work
            // is still running.
            listview.EndRefresh();
        }
    }
}
