using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace EvdaRen.Handlers
{
    /// <summary>
    /// Base of the site handlers: one cookie-keeping handler per instance, requests answered with
    /// the response body, and the signed-in session kept in Application.Properties.
    /// </summary>
    public abstract class WebHandler
    {
        protected abstract Uri BaseAddress { get; }

        /// <summary>
        /// A new HttpClient on Handler; it is never disposed, so Handler and its cookies stay.
        /// </summary>
        protected abstract HttpClient Client { get; }

        protected HttpClientHandler Handler { get; private set; } = NewHandler();

        public bool IsSignedIn { get; protected set; }

        private static HttpClientHandler NewHandler() => new HttpClientHandler { CookieContainer = new CookieContainer(), UseCookies = true };

        /// <summary>
        /// Sends the request and gives the response body, or null when the site answers with an
        /// error status. Network failures are thrown to the caller.
        /// </summary>
        public async Task<string> SendAsync(string url, HttpMethod method, string body = null)
        {
            var request = new HttpRequestMessage(method, url);
            if (body != null)
                request.Content = new StringContent(body, Encoding.UTF8, "application/json");

            var response = await Client.SendAsync(request);
            if (!response.IsSuccessStatusCode)
                return null;
            return await response.Content.ReadAsStringAsync();
        }

        public Task<string> LoginAsync(string url, string body) => SendAsync(url, HttpMethod.Post, body);

        public Task<string> RegisterAsync(string url, HttpMethod method, string body) => SendAsync(url, method, body);

        /// <summary>
        /// Keeps the session cookies that the login at url received and marks the user signed in.
        /// </summary>
        public void SetCookies(string url)
        {
            var cookies = Handler.CookieContainer.GetCookies(new Uri(BaseAddress, url)).Cast<Cookie>()
                .Select(c => new string[] { c.Name, c.Value, c.Path, c.Domain });
            Application.Current.Properties["CookiesSet"] = JsonConvert.SerializeObject(cookies);
            Application.Current.Properties["IsSignedIn"] = true;
            IsSignedIn = true;
            Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// Starts a new cookie container holding the cookies kept by SetCookies.
        /// </summary>
        public void ResetClient()
        {
            Handler = NewHandler();
            if (Application.Current.Properties.TryGetValue("CookiesSet", out object saved) && saved is string json)
            {
                foreach (var c in JsonConvert.DeserializeObject<string[][]>(json))
                    Handler.CookieContainer.Add(new Cookie(c[0], c[1], c[2], c[3]));
            }
        }

        /// <summary>
        /// Forgets the session: the cookies and both sign-in keys.
        /// </summary>
        public async Task LogoutAsync()
        {
            Application.Current.Properties.Remove("CookiesSet");
            Application.Current.Properties.Remove("IsSignedIn");
            IsSignedIn = false;
            Handler = NewHandler();
            await Application.Current.SavePropertiesAsync();
        }
    }
}
