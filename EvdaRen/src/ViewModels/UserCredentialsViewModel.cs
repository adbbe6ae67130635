/*
 * Holds the signed-in user's profile and balance for display and keeps the balance current through
 * a task registered with TaskManager. The constructor starts a full profile load and registers
 * RefreshUserBalance. It keeps the returned ID so that failures and RefreshData can restart that
 * task. FullName and FullBalance are computed from the stored fields and fall back to
 * AppResources.emptyValue when there is nothing to show.
 */
using EvdaRen.Handlers;
using EvdaRen.Managers;
using EvdaRen.Models;
using EvdaRen.Resources;
using EvdaRen.Settings;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvdaRen.ViewModels
{
    class UserCredentialsViewModel : INotifyPropertyChanged, IRefreshable
    {
        private string firstName, middleName, lastName, currency, phoneNumber;
        private float? balance;
        private int? id;
        private string address, documentNumber;

        public string FirstName
        {
            get => firstName;
            private set
            {
                firstName = value;
                OnPropertyChanged();
            }
        }
        public string MiddleName
        {
            get => middleName;
            private set
            {
                middleName = value;
                OnPropertyChanged();
            }
        }
        public string LastName
        {
            get => lastName;
            private set
            {
                lastName = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Joins the non-empty parts with single spaces. For example, Ann, null and Lee give Ann
        /// Lee, while a middle name alone keeps a trailing space. Only when all three are empty
        /// does it return emptyValue.
        /// </summary>
        public string FullName
        {
            get
            {
                string result = "";
                if (!string.IsNullOrEmpty(FirstName)) result += FirstName + " ";
                if (!string.IsNullOrEmpty(MiddleName)) result += MiddleName + " ";
                if (!string.IsNullOrEmpty(LastName)) result += LastName;
                if(string.IsNullOrWhiteSpace(result))
                {
                    return AppResources.emptyValue;
                }
                return result;
            }
        }
        /// <summary>
        /// Uses float's default ToString, which follows the current culture. For example, 12.5 with
        /// HTG gives 12.5 HTG. A null Currency leaves the number followed by a space.
        /// </summary>
        public string FullBalance
        {
            get
            {
                if(!Balance.HasValue)
                {
                    return AppResources.emptyValue;
                }
                return Balance + " " + Currency;
            }
        }
        public int? ID
        {
            get => id;
            private set
            {
                id = value;
                OnPropertyChanged();
            }
        }
        public string Currency
        {
            get => currency;
            private set
            {
                currency = value;
                OnPropertyChanged();
            }
        }
        public float? Balance
        {
            get => balance;
            private set
            {
                balance = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// An empty string is stored as AppResources.noInfo, but null is stored unchanged.
        /// </summary>
        public string Address
        {
            get => address;
            set
            {
                if(value == "")
                {
                    address = AppResources.noInfo;
                }
                else
                {
                    address = value;
                }
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Follows the same empty-string rule as Address.
        /// </summary>
        public string DocumentNumber
        {
            get => documentNumber;
            set
            {
                if (value == "")
                {
                    documentNumber = AppResources.noInfo;
                }
                else
                {
                    documentNumber = value;
                }
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Filled from the auth field of the profile and follows the same empty-string rule as
        /// Address.
        /// </summary>
        public string PhoneNumber
        {
            get => phoneNumber;
            set
            {
                if (value == "")
                {
                    phoneNumber = AppResources.noInfo;
                }
                else
                {
                    phoneNumber = value;
                }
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
        /// ID returned by TaskManager.RegisterTask and passed to every RestartTask call below.
        /// </summary>
        private uint RefreshUserBalanceTaskID { get; set; }

        /// <summary>
        /// GetUserData is async void and returns at its first await. As a result, the balance task
        /// is registered before the profile arrives.
        /// </summary>
        public UserCredentialsViewModel()
        {
            GetUserDataCommand?.Execute(null);
            RefreshUserBalanceTaskID = TaskManager.Instance.RegisterTask(RefreshUserBalance);
        }

        public ICommand GetUserDataCommand => new Command(GetUserData);

        private async void GetUserData()
        {
            // The whole load runs on a thread-pool thread, so the PropertyChanged notifications
            // from these setters are raised off the UI thread.
            await Task.Run(async () =>
            {
                try
                {
                    IsBusy = true;
                    var response = await ApiHandler.Instance.SendAsync(WebSettings.GetMethodUrls.USER_PROFILE_URL, HttpMethod.Get);
                    JObject result = JObject.Parse(response);
                    // A missing result token, personal section or additional section throws here
                    // and is handled by the catch.
                    UserResult userData = result.SelectToken("result").ToObject<UserResult>();
                    FirstName = userData.personal.first_name;
                    MiddleName = userData.personal.middle_name;
                    LastName = userData.personal.last_name;
                    ID = userData.personal.id;
                    Address = userData.additional.address;
                    DocumentNumber = userData.additional.number_document;
                    PhoneNumber = userData.auth;
                    // IsBusy is cleared before Balance and Currency are set, and by the catch on
                    // failure.
                    IsBusy = false;
                    Balance = userData.personal.balance;
                    Currency = userData.personal.currency;
                }
                catch
                {
                    // Clears the busy flag set above. Fields assigned before the failure keep
                    // their new values.
                    IsBusy = false;
                    NavigationHandler.ChangeCurrentViewState(States.NoData, AppResources.errorUnableToLoadUserData);
                }
            });
        }

        /// <summary>
        /// Fetches only the balance and currency, not the profile.
        /// </summary>
        private async void RefreshUserBalance()
        {
            try
            {
                var response = await ApiHandler.Instance.SendAsync(WebSettings.GetMethodUrls.GET_USER_BALANCE_URL, HttpMethod.Get);
                JObject result = JObject.Parse(response);
                UserBalanceData balanceData = result.SelectToken("result").ToObject<UserBalanceData>();
                // A result of JSON null deserializes to null, which yields balance 0 and
                // ServerCurrency. A missing result token instead throws and goes to the catch.
                Balance = balanceData?.balance ?? 0f;
                Currency = balanceData?.currency ?? MainSettings.ServerCurrency;
            }
            catch
            {
                IsBusy = false;
                // A null Balance makes FullBalance show emptyValue until a later refresh succeeds.
                Balance = null;
                // Restarts the registered task by its ID after each failure.
                TaskManager.Instance.RestartTask(RefreshUserBalanceTaskID);
            }
        }

        /// <summary>
        /// The arguments are ignored. It reloads the full profile and restarts the balance task.
        /// </summary>
        public void RefreshData(params object[] data)
        {
            GetUserDataCommand?.Execute(null);
            TaskManager.Instance.RestartTask(RefreshUserBalanceTaskID);
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event with an empty name, so bound views re-read every property, including
        /// FullName and FullBalance, which have no setters of their own.
        /// </summary>
        void OnPropertyChanged(string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        #endregion
    }
}
