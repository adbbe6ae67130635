/*
 * Checks a remote update service for a newer build and offers to download it on platforms other
 * than iOS. CheckAppUpdate posts the Architecture, stores the server's current domain in the app
 * properties and compares the installed version with latest_version. When the server's version is
 * newer, it saves download_url into Url and asks the user on the main thread. Confirming registers
 * DownloadAppUpdate as a task, which reads that Url. The bg flag silences the no-update and error
 * messages for checks started in the background.
 */
using System;
using System.Net.Http;
using System.Windows.Input;
using EvdaRen.Forms;
using EvdaRen.Handlers;
using EvdaRen.Managers;
using EvdaRen.Models;
using EvdaRen.Resources;
using EvdaRen.Settings;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Version = System.Version;

namespace EvdaRen.ViewModels {
	internal class AppUpdateViewModel {
		public string Url { get; set; }
		public string Version {
			get {
				return DependencyService.Get<IAppInfo>().GetAppVersion();
			}
		}
		public string Architecture { get; set; }

		private uint CheckAppUpdateTaskID { get; set; }
		private uint DownloadAppUpdateTaskID { get; set; }

		public ICommand DownloadAppUpdateCommand {
			get {
				return new Command(DownloadAppUpdate);
			}
		}

		public ICommand CheckAppUpdateCommand {
			get {
				return new Command<bool>(CheckAppUpdate);
			}
		}

		/// <summary>
		/// This does nothing until a check has set Url. The updater's result has three cases: false
		/// shows a failure, null shows download info, and true shows nothing.
		/// </summary>
		private void DownloadAppUpdate() {
			if(Url != null) {
				var response = DependencyService.Get<IUpdater>().DownloadAppUpdate(Url);

				if(response != null) {
					if(response == false) MessageHandler.DisplayErrorDescOnly(AppResources.downloadFailed);
				} else {
					MessageHandler.DisplayInfo(AppResources.downloadInfoLabel, AppResources.downloadInfo);
				}
			}
		}

		private async void DisplayUpdate() {
			if(await MessageHandler.DisplayConfirmation(AppResources.newVersionFound, AppResources.downloadUpdate, AppResources.confirm, AppResources.cancel)) {
					DownloadAppUpdateTaskID = TaskManager.Instance.RegisterTask(DownloadAppUpdate, true, false, false);
			}
		}

		private async void CheckAppUpdate(bool bg = false) {
			// iOS only gets a manual-update notice, and no request is sent.
			if(DependencyService.Get<IAppInfo>().GetPlatform() == "iOS") {
				MessageHandler.DisplayInfo("Manual update required", "Update app manually or from AppStore");
				return;
			}
			await System.Threading.Tasks.Task.Run(async () => {
				try {
					var request = new AppUpdateRequestModel(Architecture);
					string requestBody = JsonConvert.SerializeObject(request);
					string response = await UpdateAppHandler.Instance.SendAsync(WebSettings.APP_UPDATE_URL, HttpMethod.Post, requestBody);

					var data = JsonConvert.DeserializeObject<AppUpdateResponseModel>(response);

					// Version compares each dotted part as a number, so "1.2.10" is greater than
					// "1.2.9". A malformed string throws and ends in the catch.
					Version currentVersion = new Version(Version);
					Version latestVersion = new Version(data.latest_version);

					// This runs before the version comparison, so every check that reaches it
					// updates and persists the WebServer property, even when no update follows.
					Application.Current.Properties["WebServer"] = WebSettings.PROTOCOL + data.current_domain;
					await System.Threading.Tasks.Task.Run(async () => await Application.Current.SavePropertiesAsync());

					if(data != null && currentVersion < latestVersion) {
						Url = data.download_url;
						Device.BeginInvokeOnMainThread(DisplayUpdate);
					} else if (data != null && currentVersion >= latestVersion) {
						if(!bg) MessageHandler.DisplayInfo(AppResources.noUpdateRequired, AppResources.yourVersionIsLatest);
					} else {
						if(!bg) MessageHandler.DisplayInfo(AppResources.error, AppResources.updateError);
					}
				} catch {
					if(!bg) MessageHandler.DisplayInfo(AppResources.error, AppResources.updateError);
				}
			});
		}
	}
}
