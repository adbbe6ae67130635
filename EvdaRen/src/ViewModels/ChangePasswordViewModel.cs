/*
 * Sends a password change to the server and reports the result to the user. The view sets
 * OldPassword and NewPassword, then runs ChangePasswordCommand, which sends both in a PUT request
 * on a background task and sets IsBusy while the request runs. Each setter here raises
 * PropertyChanged with an empty name, so bound views refresh all properties.
 */
using EvdaRen.Forms;
using EvdaRen.Handlers;
using EvdaRen.Models;
using EvdaRen.Resources;
using EvdaRen.Settings;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvdaRen.ViewModels
{
    class ChangePasswordViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            private set
            {
                isBusy = value;
                OnPropertyChanged("");
            }
        }
        /// <summary>
        /// A new dictionary is built on every read, so the text follows the current resource
        /// culture.
        /// </summary>
        public Dictionary<int, string> ErrorCodes => new Dictionary<int, string>()
        {
            {4, AppResources.wrongPassword}
        };
        /// <summary>
        /// Both password properties are plain auto-properties that raise no PropertyChanged, so
        /// setting them from code does not refresh the view.
        /// </summary>
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
        bool isBusy = false;
        public ICommand ChangePasswordCommand { get => new Command(ChangePassword); }
        /// <summary>
        /// Runs only when both passwords are set and differ. Otherwise nothing happens and no
        /// message is shown.
        /// </summary>
        private async void ChangePassword()
        {
            await Task.Run(async () =>
            {
                try
                {
                    // Empty strings pass the null checks, so an old password "" and a new password
                    // "x" are still sent.
                    if (OldPassword != NewPassword && OldPassword != null && NewPassword != null)
                    {
                        IsBusy = true;
                        PasswordChangeModel passModel = new PasswordChangeModel(OldPassword, NewPassword);
                        string content = JsonConvert.SerializeObject(passModel);
                        string response = await Handlers.ApiHandler.Instance.SendAsync(WebSettings.PutMethodUrls.CHANGE_PASSWORD_URL, System.Net.Http.HttpMethod.Put, content);

                        // A response that cannot be parsed as JSON throws into the catch below.
                        HTTPResponseModel result = JsonConvert.DeserializeObject<HTTPResponseModel>(response);
                        // Any nonzero status is a failure, told by its ErrorCodes text where it has one.
                        if (ErrorCodes.ContainsKey(result.status))
                            throw new Exception(ErrorCodes[result.status]);
                        // Reached only for statuses missing from ErrorCodes. For example, status 5
                        // shows the generic message, while status 4 was already thrown above.
                        if (result.status != 0)
                            throw new Exception(AppResources.errorUnableToChangePassword);

                        // The info dialog gets an empty title.
                        MessageHandler.DisplayInfo("", AppResources.passwordSuccessfullyChanged);
                        IsBusy = false;
                    }
                }
                catch (Exception ex)
                {
                    // IsBusy is reset here too, so a failed request does not leave the view stuck
                    // in the busy state.
                    IsBusy = false;
                    MessageHandler.DisplayErrorDescOnly(ex.Message);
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
