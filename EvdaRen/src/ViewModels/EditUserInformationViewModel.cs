/*
 * Holds edited address and document-number values and saves them with a PUT request. SaveUserData
 * skips the request when neither field has real content. Otherwise it sends both fields on a
 * background task. A zero status shows a toast, reloads the cached user data and navigates back. A
 * nonzero status shows an error message, and any exception switches the view to the error state.
 */
using EvdaRen.Handlers;
using EvdaRen.Managers;
using EvdaRen.Models;
using EvdaRen.Resources;
using EvdaRen.Settings;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvdaRen.ViewModels
{
    class EditUserInformationViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        string address = "";
        public string Address
        {
            get
            {
                return address;
            }
            set
            {
                address = value;
                OnPropertyChanged("");
            }
        }
        string documentNumber = "";
        public string DocumentNumber
        {
            get
            {
                return documentNumber;
            }
            set
            {
                documentNumber = value;
                OnPropertyChanged("");
            }
        }

        /// <summary>
        /// Each access returns a new Command that calls SaveUserData.
        /// </summary>
        public ICommand SaveUserDataCommand { get => new Command(SaveUserData); }

        private async void SaveUserData()
        {
            // The request is sent unless both the address and the document number are empty or
            // the noInfo text.
            if((!string.IsNullOrEmpty(Address) && Address != AppResources.noInfo) || (!string.IsNullOrEmpty(DocumentNumber) && DocumentNumber != AppResources.noInfo))
            await Task.Run(async () => 
            {
                try
                {
                    // The first constructor argument is always an empty string. Both fields are
                    // sent, even when one of them is empty or holds the noInfo text.
                    UserUpdateInfoRequestModel model = new UserUpdateInfoRequestModel("", DocumentNumber, Address);

                    string request = JsonConvert.SerializeObject(model);
                    string response = await Handlers.ApiHandler.Instance.SendAsync(WebSettings.PutMethodUrls.UPDATE_USER_INFO, System.Net.Http.HttpMethod.Put, request);

                    HTTPResponseObjectModel result = JsonConvert.DeserializeObject<HTTPResponseObjectModel>(response);
                    // A nonzero status shows the save error and keeps the page open. Only exceptions
                    // reach the error state.
                    if (result.status != 0)
                        MessageHandler.DisplayErrorDescOnly(AppResources.errorUnableToSaveUserData);
                    if (result.status == 0)
                    {
                        MessageHandler.DisplayToast(AppResources.updateUserInfo);
                        // The cached user data is reloaded before navigating back.
                        CacheManager.UserData.GetUserDataCommand?.Execute(null);
                        NavigationHandler.GetBack();
                    }
                }
                catch
                {
                    // The bare catch covers every exception, including a response that cannot be
                    // parsed as JSON.
                    NavigationHandler.ChangeCurrentViewState(States.Error, AppResources.errorUnableToSaveUserData);
                }
            });
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
