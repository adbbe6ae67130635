using System;
using System.IO;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;

namespace EvdaRen.Tests
{
    /// <summary>
    /// What the job tests share: a fresh user of the replacement site, and a start of the app
    /// signed in as that user through LoginPage.
    /// </summary>
    internal static class Jobs
    {
        public const string Password = "secret42";

        private static readonly HttpClient site = new HttpClient { BaseAddress = new Uri("https://new.site.example") };

        /// <summary>
        /// Registers a new user on the site (the test's own setup) and gives the phone number.
        /// </summary>
        public static string NewUser()
        {
            var phone = Random.Shared.Next(10000000, 99999999).ToString();
            var body = $"{{\"phone\":\"{phone}\",\"password\":\"{Password}\",\"name\":\"Test Player\",\"currency\":\"HTG\"}}";
            site.PostAsync("/api/user/signup", new StringContent(body, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
            return phone;
        }

        public static PhoneSession SignIn(PhoneSession phone, string user, string password = Password)
        {
            phone.WaitFor("=== LoginPage ===");
            phone.Type("Entry", user);
            phone.Send($"type {phone.Number("Entry", 1)} {password}");
            phone.Tap("Button \"Se connecter\"");
            return phone;
        }

        /// <summary>
        /// The site ends the phone's session (as when it expires): the session cookie that the app
        /// keeps in its stored properties is signed out on the site.
        /// </summary>
        public static void EndSession(PhoneSession phone)
        {
            var store = JObject.Parse(File.ReadAllText(Path.Combine(phone.DataDir, "data", "com.evdaren.app", "files", "PropertyStore.json")));
            var cookie = JArray.Parse((string)store["CookiesSet"]["value"])[0];
            var request = new HttpRequestMessage(HttpMethod.Post, "/api/user/logout");
            request.Headers.Add("Cookie", $"{cookie[0]}={cookie[1]}");
            site.SendAsync(request).Result.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// A first start of the app, signed in as a new user, on the main page with its balance.
        /// </summary>
        public static PhoneSession SignedIn()
        {
            var phone = SignIn(new PhoneSession(), NewUser());
            phone.WaitFor("=== MainPage ===", "1500 HTG");
            return phone;
        }
    }
}
