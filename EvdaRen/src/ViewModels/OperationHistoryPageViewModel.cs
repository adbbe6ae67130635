/*
 * Loads the user's money operations for a date range and lets the user cancel a withdrawal. The
 * constructor sets a default range and starts the first fetch. After that, each date pick or
 * RefreshData call refetches. A fetch builds the URL from the two dates, reads the "result" token,
 * merges withdrawals and payments into Operations and switches the view state. A cancel posts the
 * withdrawal id and refetches on success. IsBusy frames both requests.
 */
using EvdaRen.Handlers;
using EvdaRen.Models;
using EvdaRen.Settings;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using System.Linq;
using System;

namespace EvdaRen.ViewModels {
    internal class OperationHistoryPageViewModel : INotifyPropertyChanged, IRefreshable {
        #region Private fields

        /// <summary>
        /// Stays null until the first fetch finishes, because the constructor starts the request
        /// without waiting for it.
        /// </summary>
        private ObservableCollection<OperationItemModel> operations;
        private DateTime endDate;
        private DateTime beginDate;

        #endregion

        // Empty flags
        private bool endDateFirstSet = false;
        /// <summary>
        /// The picker bindings never assign the dates when the view is built, so every assignment
        /// is the user's pick and refetches the list.
        /// </summary>
        private bool beginDateFirstSet = false;

        /// <summary>
        /// The current date is taken as UTC plus one hour.
        /// </summary>
        private DateTime currentDate = DateTime.UtcNow + TimeSpan.FromHours(1);
        private bool isBusy = false;

        #region Public properties

        /// <summary>
        /// Each request sets this true at its start and false on both its success and failure
        /// paths, so the busy indicator also clears after an error.
        /// </summary>
        public bool IsBusy {
            get => isBusy;
            set {
                isBusy = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The field is written before the refetch starts, so the request reads the new end date.
        /// The fetch runs in the background, so new results arrive after the setter has returned.
        /// </summary>
        public DateTime SelectedEndDate {
            get => endDate;
            set {
                endDate = value;
                if (!endDateFirstSet) RefreshOperationsCommand?.Execute(null);
                else endDateFirstSet = false;
                OnPropertyChanged();
            }
        }

        public DateTime SelectedBeginDate {
            get => beginDate;
            set {
                beginDate = value;
                if (!beginDateFirstSet) RefreshOperationsCommand?.Execute(null);
                else beginDateFirstSet = false;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Changing this only raises a change. It neither moves the date range nor refetches.
        /// </summary>
        public DateTime CurrentDate {
            get => currentDate;
            set { currentDate = value; OnPropertyChanged(); }
        }

        public ObservableCollection<OperationItemModel> Operations {
            get => operations;
            // Only a fetch replaces the list, and it replaces the whole collection instead of
            // editing it, so bindings see one change per load.
            private set {
                operations = value;

                OnPropertyChanged();
            }
        }
        #endregion

        public OperationHistoryPageViewModel() {
            // The default range is the last 7 days, ending at currentDate. The fields are set
            // directly so the first-set flags stay untouched.
            beginDate = currentDate - TimeSpan.FromDays(7);
            endDate = currentDate;

            RefreshOperationsCommand?.Execute(null);
        }

        #region Commands declaration

        /// <summary>
        /// Each read builds a new Command, so callers never share one instance.
        /// </summary>
        public ICommand RefreshOperationsCommand => new Command(RefreshOperations);

        public ICommand RemoveOperationCommand => new Command<OperationItemModel>(RemoveOperation);

        #endregion

        #region Commands realization

        /// <summary>
        /// As async void started through a command, it cannot be awaited by callers. The request,
        /// the parsing and the list building run on a pool thread through Task.Run.
        /// </summary>
        private async void RefreshOperations() {
            await Task.Run(async () => {
                try {
                    IsBusy = true;
                    // Dates are sent as yyyy-MM-dd, for example begin=2024-05-01&end=2024-05-08.
                    // The time of day is dropped.
                    string url = WebSettings.GetMethodUrls.OPERATIONS_HISTORY_URL +
                        "?begin=" + SelectedBeginDate.ToString("yyyy-MM-dd") +
                        "&end=" + SelectedEndDate.ToString("yyyy-MM-dd");
                    string response = await ApiHandler.Instance.SendAsync(url, System.Net.Http.HttpMethod.Get);
                    JObject result = JObject.Parse(response); // Parse string to Json object
                    // If the "result" token is missing, SelectToken returns null and ToString
                    // throws, which leads to the empty-list state in the catch.
                    string historyData = result.SelectToken("result").ToString();
                    OperationsHistoryModel data = JsonConvert.DeserializeObject<OperationsHistoryModel>(historyData);

                    // Withdrawals are given type 1 and payments type 0. They are merged and sorted
                    // newest first.
                    Operations = new ObservableCollection<OperationItemModel>(
                        data.withdrawals.Select(
                            i => new OperationItemModel(
                                    i.id, i.created_at,
                                    i.amount,
                                    1,
                                    null, i.status, i.is_closed
                                )
                        ).Union(
                            data.payments.Select(
                            i => new OperationItemModel(i.id, i.created_at, i.value, 0, null, null, i.is_closed)
                            )
                        ).OrderByDescending(i => i.CreatedAt)
                    );

                    NavigationHandler.ChangeCurrentViewState(States.Normal);
                    IsBusy = false;
                }
                catch {
                    // On failure the view shows an empty list.
                    IsBusy = false;
                    NavigationHandler.ChangeCurrentViewState(States.EmptyList);
                }
            });
        }

        private void RemoveOperation(OperationItemModel operation) {
            // The work is posted to the main thread, so this method returns before the request is
            // sent.
            Device.BeginInvokeOnMainThread(async () => {
                try {
                    IsBusy = true;
                    // The body carries only withdrawal_id, so cancelling applies to withdrawals.
                    var data = new { withdrawal_id = operation.Id };
                    string body = JsonConvert.SerializeObject(data);
                    string response = await ApiHandler.Instance.SendAsync(WebSettings.PostMethodUrls.CANCEL_OPERATION_URL, System.Net.Http.HttpMethod.Post, body);
                    JObject result = JObject.Parse(response);

                    // Status 0 means success, and the list is refetched. Any other status shows
                    // the server's error_message.
                    int status = int.Parse(result.SelectToken("status").ToString());
                    if (status == 0)
                        RefreshOperations();
                    else
                        MessageHandler.DisplayErrorDescOnly(result.SelectToken("error_message").ToString());

                    IsBusy = false;
                }
                catch (Exception e) {
                    // A missing or non-numeric status makes int.Parse throw and lands here. A
                    // failed request also lands here. Both put the view in the error state with
                    // the exception text.
                    IsBusy = false;
                    NavigationHandler.ChangeCurrentViewState(States.Error, e.Message);
                }
            });

        }

        #endregion

        #region Interface IRefreshable Implementation

        /// <summary>
        /// The arguments are ignored. Any refresh reruns the fetch with the currently selected
        /// dates.
        /// </summary>
        public void RefreshData(params object[] data) {
            RefreshOperationsCommand?.Execute(null);
        }
        #endregion

        #region Interface INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// There is no CallerMemberName attribute, so setters that call OnPropertyChanged() pass an
        /// empty name. Bindings read an empty name as every property having changed.
        /// </summary>
        private void OnPropertyChanged(string propertyName = "") {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
