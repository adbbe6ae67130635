using EvdaRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdaRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WithdrawalView : ContentView
    {
        /// <summary>
        /// Built by NavigationHandler.NavigateToView through the parameterless constructor; every
        /// visit gets a fresh WithdrawViewModel.
        /// </summary>
        public WithdrawalView()
        {
            InitializeComponent();
            WithdrawViewModel viewModel = new WithdrawViewModel();
            BindingContext = viewModel;
            // The view model's constructor and RefreshData load nothing, so the cashier list is
            // requested here, once per visit.
            viewModel.CashiersListRefreshCommand?.Execute(null);
        }
    }
}
