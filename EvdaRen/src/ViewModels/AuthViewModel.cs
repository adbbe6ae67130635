/*
 * Backs the login and registration screens, and each of the three commands hands its action to
 * TaskManager. Auth posts the credentials, and on status 0 stores cookies and switches to the
 * cached main page. Register validates the form, posts the new account and, on success, runs
 * AuthCommand with the same Username and Password. IsRunning is set around the requests, and
 * connection failures also start a background app update check.
 */
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using EvdaRen.Forms;
using EvdaRen.Handlers;
using EvdaRen.Managers;
using EvdaRen.Models;
using EvdaRen.Resources;
using EvdaRen.Settings;
using EvdaRen.Views;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdaRen.ViewModels {
    internal class AuthViewModel : INotifyPropertyChanged {
        public string Username { get; set; } = "";
        public string Password { get; set; } = "";

        public string RegistrationFullName { get; set; } = "";
        public string RegistrationConfirmedPassword { get; set; } = "";
        public string RegistrationDocNumber { get; set; } = "";
        public string RegistrationAddress { get; set; } = "";
        public string RegistrationPhoneNumber { get; set; } = "";

        private bool isRunning = false;
        /// <summary>
        /// Listeners receive an empty property name, which bindings treat as a change to every
        /// property.
        /// </summary>
        public bool IsRunning {
            get { return isRunning; }
            set { isRunning = value; OnPropertyChanged(); }
        }

        private uint AuthTaskID { get; set; }
        private uint StartRegisterTaskID { get; set; }
        private uint RegisterTaskID { get; set; }

        public ICommand AuthCommand {
            get {
                return new Command(() => AuthTaskID = TaskManager.Instance.RegisterTask(Auth, true, false, false));
            }
        }
        
        public ICommand StartRegisterCommand {
            get {
                return new Command(() => StartRegisterTaskID = TaskManager.Instance.RegisterTask(StartRegistration, true, false, false));
            }
        }

        public ICommand RegisterCommand {
            get {
                return new Command(() => RegisterTaskID = TaskManager.Instance.RegisterTask(Register, true, false, false));
            }
        }

        private void StartRegistration() {
            NavigationHandler.PushToPage(new RegisterPage());
        }

        private async void Register()
        {
            try {
                // Username serves as the phone number here and must be exactly 8 characters:
                // "12345678" passes, while "1234567" throws with the phone-format message, which
                // the catch shows.
                if(Username.Length != 8) throw new Exception(AppResources.wrongPhoneFormat);
                if(Password != RegistrationConfirmedPassword) throw new Exception(AppResources.passwordsAreDifferent);
                // Of the text fields, only the full name must be non-empty at this point.
                if(Username != null && Password != null && RegistrationConfirmedPassword != null && !string.IsNullOrEmpty(RegistrationFullName)) {
                    IsRunning = true;

					RegisterModel regModel = new RegisterModel(Username, Password, RegistrationFullName);

					string request = JsonConvert.SerializeObject(regModel);

					string result = await ApiHandler.Instance.RegisterAsync(WebSettings.PostMethodUrls.REGISTER_URL, HttpMethod.Post, request);

					var registerResponse = JsonConvert.DeserializeObject<HTTPResponseObjectModel>(result);

					// A reply with no error_message counts as success, and the new account is then
					// logged in through AuthCommand.
					if(registerResponse.error_message == null) {
						AuthCommand?.Execute(null);
					} else {
						MessageHandler.DisplayErrorDescOnly(AppResources.regError);
					}


					IsRunning = false;
                } else {
                    MessageHandler.DisplayErrorDescOnly(AppResources.notEnoughInfo);
                }
            }
            catch(Exception ex) {
				// An HttpRequestException also starts an update check with bg true, which
				// refreshes the stored server domain without showing its own messages.
				if(ex is HttpRequestException) {
					MessageHandler.DisplayErrorDescOnly(AppResources.connectionRefused);
					CacheManager.Updater.CheckAppUpdateCommand?.Execute(true);
				} else {
					MessageHandler.DisplayErrorDescOnly(ex.Message);
				}
                IsRunning = false;
            }
        }


        private async void Auth() {
            try {
                // An empty Username does nothing and shows no message.
                if(!string.IsNullOrEmpty(Username)) {
                    IsRunning = true;

                    LoginModel credentials = new LoginModel(Username, Password);
                    string body = JsonConvert.SerializeObject(credentials);
                    string data = await ApiHandler.Instance.LoginAsync(WebSettings.PostMethodUrls.LOGIN_URL, body);
                    HTTPResponseModel response = JsonConvert.DeserializeObject<HTTPResponseModel>(data);

                    IsRunning = false;

                    // Status 0 is success; any other status shows the server's error_message.
                    if(response.status == 0) {
                        // The cookies are stored before the main page is shown and refreshed on
                        // the main thread.
                        ApiHandler.Instance.SetCookies(WebSettings.PostMethodUrls.LOGIN_URL);
                        // The main page is built on the main thread, where its bindings are applied.
                        Device.BeginInvokeOnMainThread(() => {
                        NavigationHandler.NavigateToPage(CacheManager.MainPage);
                        CacheManager.MainPage.RefreshData();
                        });
                    } else {
                        MessageHandler.DisplayErrorDescOnly(response.error_message);
                    }
                }
            } catch {
                // Any failure, including a reply that does not parse, is reported as a refused
                // connection and starts a quiet update check.
                MessageHandler.DisplayErrorDescOnly(AppResources.connectionRefused);
                CacheManager.Updater.CheckAppUpdateCommand?.Execute(true);
                IsRunning = false;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName = "") {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
