/*
 * Lazily created web handler for the app-update server. The "AppUpdateServer" property key, when
 * present, selects the configured URL over the default, and each Client read builds a new
 * HttpClient.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;

namespace EvdaRen.Handlers
{
    internal sealed class UpdateAppHandler : WebHandler
    {
        protected override Uri BaseAddress => Application.Current.Properties.ContainsKey("AppUpdateServer") ? new Uri(Settings.WebSettings.APP_UPDATE_SERVER) : new Uri(Settings.WebSettings.APP_UPDATE_SERVER_DEFAULT);

        protected override HttpClient Client => new HttpClient(Handler)
        {
            BaseAddress = BaseAddress
        };

        private static readonly Lazy<UpdateAppHandler> _instance = new Lazy<UpdateAppHandler>(()=> new UpdateAppHandler());
        public static UpdateAppHandler Instance => _instance.Value;
    }
}
