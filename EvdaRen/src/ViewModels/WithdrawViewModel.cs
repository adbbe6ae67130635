/*
 * Loads the cashier list for the withdrawal screen and submits withdrawal requests for the bound
 * Amount. CashiersListRefreshCommand fills CashiersList on demand; nothing here loads it
 * automatically, since the constructor and RefreshData are empty. CreateWithdrawalCommand posts
 * the amount and shows either the server's error message or a confirmation, depending on the
 * response status.
 */
using EvdaRen.Handlers;
using EvdaRen.Helpers;
using EvdaRen.Models;
using EvdaRen.Resources;
using EvdaRen.Settings;
using EvdaRen.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvdaRen.ViewModels
{
    class WithdrawViewModel : INotifyPropertyChanged, IRefreshable
    {
        private List<CashierModel> cashiersList;
        private CashierModel selectedCashier;

        public List<CashierModel> CashiersList
        {
            get => cashiersList;
            private set
            {
                cashiersList = value;
                OnPropertyChanged();
            }
        }
        public CashierModel SelectedCashier
        {
            get => selectedCashier;
            set
            {
                selectedCashier = value;
                OnPropertyChanged();
            }
        }
        private bool isBusy = false;
        public bool IsBusy
        {
            get => isBusy;
            private set
            {
                isBusy = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification. Only values above zero trigger a
        /// request.
        /// </summary>
        public int Amount { get; set; }

        public WithdrawViewModel()
        {
        }

        public ICommand CashiersListRefreshCommand => new Command(CashiersListRefresh);

        /// <summary>
        /// The command parameter is ignored. The request and parsing run on a thread-pool thread,
        /// so CashiersList raises PropertyChanged off the UI thread.
        /// </summary>
        async void CashiersListRefresh(object obj)
        {
            await Task.Run(async () =>
            {
                try
                {
                    var response = await ApiHandler.Instance.SendAsync(WebSettings.GetMethodUrls.CASHIERS_LIST_URL, HttpMethod.Get);
                    JObject result = JObject.Parse(response);
                    // Expects result to be a JSON array of cashiers.
                    CashiersList = result.SelectToken("result").ToObject<List<CashierModel>>();
                    NavigationHandler.ChangeCurrentViewState(States.Normal);
                }
                catch
                {
                    NavigationHandler.ChangeCurrentViewState(States.NoData, AppResources.errorUnableToLoadCashiersList);
                }
            });
        }
        public ICommand CreateWithdrawalCommand => new Command(CreateWithdrawalAsync);

        private async void CreateWithdrawalAsync()
        {
            try
            {
                // Zero or negative amounts return silently, with no message and no busy state.
                if (Amount > 0)
                {
                    IsBusy = true;
                    // SelectedCashier is not part of the request; only the amount, as a string,
                    // and fixed values are passed.
                    WithdrawalModel requestData = new WithdrawalModel(Amount.ToString(), null, "", "Card");
                    var request = JsonConvert.SerializeObject(requestData);
                    var response = await ApiHandler.Instance.SendAsync(WebSettings.PostMethodUrls.CREATE_WITHDRAWAL, HttpMethod.Post, request);
                    HTTPResponseObjectModel result = JsonConvert.DeserializeObject<HTTPResponseObjectModel>(response);
                    // Status 0 means success, and any other status shows the server's
                    // error_message. The two checks are exclusive, so exactly one of them fires.
                    if (result.status != 0) MessageHandler.DisplayErrorDescOnly(result.error_message);
                    if (result.status == 0) MessageHandler.DisplayInfo(AppResources.withdrawType, AppResources.withdrawalRequested);
                    // Reached only when no exception occurred; otherwise the catch resets the
                    // flag.
                    IsBusy = false;
                }
            }
            catch
            {
                IsBusy = false;
                // A failed request or an unparsable response switches the whole view to NoData
                // instead of showing a dialog.
                NavigationHandler.ChangeCurrentViewState(States.NoData, AppResources.errorUnableToCreateWithdrawal);
            }
        }

        /// <summary>
        /// Reloading this view does nothing; the cashier list refreshes only through its command.
        /// </summary>
        public void RefreshData(params object[] data)
        {
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Virtual so that a subclass can extend it. An empty name marks every property as changed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        #endregion
    }
}
