using System;
using System.Net.Http;
using Xamarin.Forms;

namespace EvdaRen.Handlers
{
    internal sealed class SearchHandler : WebHandler
    {
        /// <summary>
        /// No property switches this address, unlike the other handlers. Each Client read builds a
        /// new HttpClient.
        /// </summary>
        protected override Uri BaseAddress => new Uri(Settings.WebSettings.SEARCH_BASE_URL);

        protected override HttpClient Client => new HttpClient(Handler)
        {
            BaseAddress = BaseAddress
        };

        private static readonly Lazy<SearchHandler> _instance = new Lazy<SearchHandler>(() => new SearchHandler());
        public static SearchHandler Instance => _instance.Value;
    }
}
