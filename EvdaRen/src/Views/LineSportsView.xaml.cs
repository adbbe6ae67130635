/*
 * Hosts a XAML-built view bound to a fresh LineSportsDataViewModel; its list refresh handler runs
 * the list's RefreshCommand, if set, then ends the refresh.
 */
using System;
using EvdaRen.Converters;
using EvdaRen.Helpers;
using EvdaRen.Managers;
using EvdaRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdaRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LineSportsView : ContentView
    {
        public LineSportsView()
        {
            InitializeComponent();
            BindingContext = new LineSportsDataViewModel();
        }

        void Refreshing(System.Object sender, EventArgs e)
        {
            ListView listViewSender = sender as ListView;
            listViewSender.RefreshCommand?.Execute(null);
            // The refresh indicator is cleared as soon as Execute returns, whether or not the
            // command's work has finished.
            listViewSender.EndRefresh();
        }
    }
}
