/*
 * Code-behind that gives the view a fresh LiveSportsViewModel and answers a list's pull-to-refresh
 * by running its bound command.
 */
using System;

using EvdaRen.Converters;
using EvdaRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdaRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LiveSportsView : ContentView
    {
        public LiveSportsView()
        {
            InitializeComponent();
            this.BindingContext = new LiveSportsViewModel();
        }

        void Refreshing(object sender, EventArgs e)
        {
            var list = sender as ListView;

            list.RefreshCommand?.Execute(null);

            // Runs right after Execute returns, so the refresh indicator stops even when no
            // RefreshCommand is bound.
            list.EndRefresh();
        }
    }
}
