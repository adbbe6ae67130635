/*
 * Covers the app's jobs outside betting and accounts: slot sections and the landscape full-screen
 * game view, rules and support with back navigation, the update check and installer, the language
 * picker, and the balance poll across sleep and resume. Every test drives a PhoneSession and waits
 * on its printed screens or its whole output. Two tests also call the site's HTTP API directly:
 * one reads the rules text to compare, and one changes the balance while the phone sleeps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EvdaRen.Tests
{
    /// <summary>
    /// Slots, update, support, rules, language, navigation, sleep and resume.
    /// </summary>
    public class AppJobsTests
    {
        /// <summary>
        /// Address prefix of the slot thumbnails; a game is tapped by this prefix plus its section
        /// folder and file name, such as popular/gold-rush.jpg.
        /// </summary>
        private const string Game = "https://new.site.example/images/_/_/app/src/shared/utills/img/";

        /// <summary>Waits until what the phone printed since the mark (a length of its output) holds the texts.</summary>
        private static string PrintedSince(PhoneSession phone, int mark, params string[] texts) =>
            phone.WaitUntil(o => texts.All(o.Substring(mark).Contains), string.Join(", ", texts), true).Substring(mark);

        /// <summary>
        /// The section picker has an empty label, so it is found by that. Indexes follow the list
        /// order Tous, Classic, Popular, and waiting for the shown name confirms the switch.
        /// </summary>
        private static void PickSection(PhoneSession phone, int index, string shown)
        {
            phone.Send($"pick {phone.Number("Picker \"\" selected")} {index}");
            phone.WaitFor($"selected \"{shown}\"");
        }

        [Fact]
        public void SlotsSectionsFilterTheGamesAndAGameOpensInLandscapeFullScreenUntilBack()
        {
            using var phone = Jobs.SignedIn();
            phone.WaitFor("Picker \"\" selected \"Tous\"", "classic/fruit-fiesta.jpg", "classic/lucky-sevens.jpg", "popular/gold-rush.jpg");

            PickSection(phone, 1, "Classic");
            var screen = phone.WaitUntil(s => !s.Contains("gold-rush"), "classic games only");
            Assert.Contains("classic/fruit-fiesta.jpg", screen);
            Assert.Contains("classic/lucky-sevens.jpg", screen);

            // Each pass opens a game from a section other than the one showing, and checks that
            // back returns to that same section rather than to Tous.
            foreach (var (section, name, game) in new[] { (2, "Popular", "popular/gold-rush.jpg"), (1, "Classic", "classic/lucky-sevens.jpg") })
            {
                PickSection(phone, section, name);
                // The output length is taken before the tap, so the orientation and full-screen
                // lines are looked for only among what this game printed, not what the previous
                // pass printed.
                var mark = phone.Output.Length;
                phone.Tap(Game + game);
                phone.WaitFor("=== WebViewSlotPage ===", "WebView \"https://new.site.example/slots/play/");
                PrintedSince(phone, mark, "Orientation: landscape", "Full screen: on");
                mark = phone.Output.Length;
                phone.Send("back");
                phone.WaitFor("=== MainPage ===", $"selected \"{name}\"");
                PrintedSince(phone, mark, "Orientation: portrait", "Full screen: off");
            }
        }

        [Fact]
        public void RulesAndSupportFromTheMenuBackStepsBackAndQuitsOnTheRootView()
        {
            using var site = new HttpClient();
            // The rules come from the site's flatpage API in French. Splitting on HTML tags leaves
            // the plain pieces, and each one must appear in the WebView html on screen.
            var rules = (string)JObject.Parse(site.GetStringAsync("https://new.site.example/api/site/flatpages/rules/fr").Result)["result"]["text"];

            using var phone = Jobs.SignedIn();
            phone.Tap("hamburger_menu");
            phone.Tap("Label \"Règles\"");
            var screen = phone.WaitFor("=== MainPage ===", "WebView html \"Règlement");
            foreach (var part in Regex.Split(rules, "<[^>]+>").Where(p => p.Trim() != ""))
                Assert.Contains(part.Trim(), screen);

            phone.Tap("hamburger_menu");
            phone.Tap("Label \"Assistance\"");
            phone.WaitFor("=== MainPage ===", "WebView \"https://sportsbook.example/jivosite_chat.html\"");

            // Back steps through history: from support back to the rules, from the rules back to
            // the slots root on Tous, and a third back on that root finishes the activity so the
            // process exits.
            phone.Send("back");
            screen = phone.WaitFor("WebView html \"Règlement");
            Assert.DoesNotContain("jivosite", screen);
            phone.Send("back");
            phone.WaitFor("Picker \"\" selected \"Tous\"", "gold-rush.jpg");
            phone.Send("back");
            phone.WaitUntil(o => o.Contains("Activity finished"), "the app quits", true);
            Assert.True(phone.HasExited);
        }

        [Fact]
        public void NoNewerVersionSaysLatestAndTheLanguagePickerOffersFrench()
        {
            using var phone = Jobs.SignedIn();
            Assert.DoesNotContain("Alert:", phone.Output);
            phone.Tap("hamburger_menu");
            phone.WaitFor("=== SideMenuPage ===", "Label \"1.0\"", "Picker \"Langue\" selected \"français\"");
            phone.Tap("Mettre à jour l'application");
            phone.WaitFor("Alert: Aucune mise à jour nécessaire / Vous utilisez la dernière version.");
            phone.Send("ok");
            phone.WaitUntil(s => !s.Contains("Alert:"), "alert closed");

            // The only language offered is French: picking it again changes nothing and says nothing.
            phone.Tap("Picker \"Langue\"");
            // No (1) entry means French is the only language; picking it again must show no
            // language change message.
            var screen = phone.WaitFor("Picker: Langue", "(0) français *");
            Assert.DoesNotContain("(1)", screen);
            phone.Send("pick 0");
            phone.WaitUntil(s => !s.Contains("Picker: Langue"), "picker closed");
            phone.Send("show");
            phone.WaitFor("Picker \"Langue\" selected \"français\"");
            Assert.DoesNotContain("Changement de langue", phone.Output);
        }

        [Fact]
        public void AnOlderInstalledBuildIsOfferedTheUpdateWhichDownloadsAndOpensTheInstaller()
        {
            // The variable makes the phone report version 0.9, older than the site's, so the
            // update alert appears on the login page before sign-in; cancelling it must start no
            // activity.
            using var phone = new PhoneSession(null, new Dictionary<string, string> { ["EVDAREN_PHONE_VERSION_NAME"] = "0.9" });
            phone.WaitFor("=== LoginPage ===", "Alert: Nouvelle version disponible");
            phone.Send("cancel");
            phone.WaitUntil(s => !s.Contains("Alert:"), "start prompt declined");
            Assert.DoesNotContain("Start activity:", phone.Output);

            Jobs.SignIn(phone, Jobs.NewUser()).WaitFor("=== MainPage ===", "1500 HTG");
            phone.Tap("hamburger_menu");
            phone.WaitFor("Label \"0.9\"");
            phone.Tap("Mettre à jour l'application");
            phone.WaitFor("Alert: Nouvelle version disponible");
            phone.Send("ok");
            // Accepting downloads the package into the data directory's Download folder and starts
            // an activity with the Android package type through the package installer.
            var start = phone.WaitUntil(o => o.Contains("Start activity:"), "the installer", true).Split('\n').First(l => l.StartsWith("Start activity:"));
            Assert.Contains("typ=application/vnd.android.package-archive", start);
            Assert.Contains("(package installer)", start);
            Assert.True(File.Exists(Path.Combine(phone.DataDir, "Download", "EvdaRen.apk")));
        }

        [Fact]
        public void TheBalancePollPausesWhileAsleepAndRunsAgainOnResume()
        {
            var user = Jobs.NewUser();
            using var phone = Jobs.SignIn(new PhoneSession(), user);
            phone.WaitFor("=== MainPage ===", "Label \"1500 HTG\"");
            phone.Send("sleep");
            phone.WaitFor("=== (home screen) ===");

            // The balance changes on the site: a withdrawal of 100 by the user's own session.
            using var site = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri("https://new.site.example") };
            HttpContent Json(string body) => new StringContent(body, Encoding.UTF8, "application/json");
            site.PostAsync("/api/user/login/phone", Json($"{{\"phone\":\"{user}\",\"password\":\"{Jobs.Password}\"}}")).Result.EnsureSuccessStatusCode();
            var withdrawal = site.PostAsync("/api/payment/withdrawal", Json("{\"value\":\"100\",\"requisites\":\"\",\"payment_mode\":\"Card\",\"cashier_id\":null}")).Result;
            Assert.Equal(0, (int)JObject.Parse(withdrawal.Content.ReadAsStringAsync().Result)["status"]);

            // Longer than the poll's period (10 s): a poll that kept running would have fetched the new balance.
            Thread.Sleep(TimeSpan.FromSeconds(12));
            var mark = phone.Output.Length;
            phone.Send("resume");
            phone.WaitFor("=== MainPage ===", "Label \"1400 HTG\"");
            var printed = PrintedSince(phone, mark, "=== MainPage ===");
            // The first screen printed after resume, up to its end marker, must still show 1500;
            // had the poll run during sleep it would already show 1400, which only a later poll
            // brings.
            var firstAfterResume = printed.Substring(0, printed.IndexOf("=== end ==="));
            Assert.Contains("Label \"1500 HTG\"", firstAfterResume);
        }
    }
}
