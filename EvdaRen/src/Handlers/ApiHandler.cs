/*
 * Lazily creates one web handler for the API server, whose base address depends on whether the app
 * properties contain a "WebServer" key. Its constructor reads saved sign-in and cookie markers.
 * Each Client read builds a new HttpClient over the shared Handler.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;

namespace EvdaRen.Handlers
{
    public sealed class ApiHandler : WebHandler
    {
        /// <summary>
        /// Only the presence of the "WebServer" key matters, not its value; without it the default
        /// URL is used.
        /// </summary>
        protected override Uri BaseAddress => Application.Current.Properties.ContainsKey("WebServer") ? new Uri(Settings.WebSettings.WEB_URL) : new Uri(Settings.WebSettings.WEB_URL_DEFAULT);
        protected override HttpClient Client => new HttpClient(Handler)
        {
            BaseAddress = BaseAddress
        };

        //  для проверок наличия сессии
        private ApiHandler()
        {
            //проверка вошли ли мы в аккаунт вручную
            if (Application.Current.Properties.ContainsKey("IsSignedIn"))
            {
                IsSignedIn = true;
            }
            
            //проверка заходили ли мы раньше
            if (Application.Current.Properties.ContainsKey("CookiesSet"))
            {
                ResetClient();
            }
        }

        private static readonly Lazy<ApiHandler> _instance = new Lazy<ApiHandler>(()=> new ApiHandler());
        public static ApiHandler Instance => _instance.Value;
    }
}
