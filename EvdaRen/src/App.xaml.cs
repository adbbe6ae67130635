/*
 * Sets up the Xamarin.Forms application: App Center analytics and crash reporting start in the
 * constructor, and OnStart applies the saved or device language, seeds defaults on first launch,
 * starts an update check and picks the first page by sign-in state. OnSleep and OnResume pause and
 * restart work through the shared TaskManager.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

using EvdaRen.Managers;
using EvdaRen.Views;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace EvdaRen
{
	public partial class App : Xamarin.Forms.Application
	{
		public App()
		{
			InitializeComponent();
			AppCenter.Start("android=00000000-0000-0000-0000-000000000000;", typeof(Analytics), typeof(Crashes));
		}

		protected override void OnStart()
		{
			// Resize makes the Android window shrink when the soft keyboard opens, so inputs stay
			// visible.
			Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);

			if (Current.Properties.ContainsKey("Language"))
			{
				// The stored value is used as a culture name, such as the "fr" written on first
				// launch.
				CultureInfo currentCultureInfo = new CultureInfo((string)Current.Properties["Language"]);
				EvdaRen.Resources.AppResources.Culture = currentCultureInfo;
				DependencyService.Get<ILocalize>().SetLocale(currentCultureInfo);
			}
			else
			{
				var culture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
				EvdaRen.Resources.AppResources.Culture = culture;
				DependencyService.Get<ILocalize>().SetLocale(culture);
				Current.Properties["Language"] = culture.TwoLetterISOLanguageName;

				// The save runs on a background task, so OnStart does not wait for storage.
				Task.Run(async () => await Current.SavePropertiesAsync());
			}

			if (!Current.Properties.ContainsKey("IsFirstTimeLaunch"))
			{
				Current.Properties["Language"] = "fr";
				Current.Properties["WebServer"] = EvdaRen.Settings.WebSettings.WEB_URL_DEFAULT;
				Current.Properties["AppUpdateServer"] = EvdaRen.Settings.WebSettings.APP_UPDATE_SERVER_DEFAULT;
				// Once this key exists, the block is skipped on later starts.
				Current.Properties["IsFirstTimeLaunch"] = false;

				Task.Run(async () => await Current.SavePropertiesAsync());
			}

			CacheManager.Updater.CheckAppUpdateCommand?.Execute(true);

			// Only the key's presence is checked, not its value.
			if (Current.Properties.ContainsKey("IsSignedIn"))
			{
				MainPage = new NavigationPage(CacheManager.MainPage);
			}
			else
			{
				MainPage = new NavigationPage(new LoginPage());
			}
		}

		protected override void OnSleep()
		{
			// PauseKind.IfRepeating is passed to choose which running tasks are paused; OnResume
			// restarts the paused ones.
			TaskManager.Instance.PauseAllRunningTasks(PauseKind.IfRepeating);
		}

		protected override void OnResume()
		{
			TaskManager.Instance.RunAllPausedTasks();
		}
	}
}
