using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace EvdaRen.Tests
{
    /// <summary>
    /// Line, quick picks, event pages, live, search, the bet slip and the bets history.
    /// </summary>
    public class BettingJobsTests
    {
        private static string Cart(int count) => $"Label \"{count}\" | Label \"Panier\"";

        /// <summary>Logo -> Football -> France -> Ligue 1.</summary>
        private static void OpenLigue1(PhoneSession phone)
        {
            phone.Tap("Tap Image \"image\"");
            phone.WaitFor("Label \"Football\"", "Label \"Tennis\"");
            phone.Tap("Label \"Football\"");
            phone.WaitFor("Label \"France\"", "Label \"England\"");
            phone.Tap("Label \"France\"");
            phone.Tap("Row Label \"Ligue 1\"");
            phone.WaitFor("Row Label \"PSG - OM\"", "Row Label \"Lyon - Monaco\"", "Tap Label \"4,20\"");
        }

        private static void Answer(PhoneSession phone, string alert)
        {
            phone.WaitUntil(s => s.Contains("Alert: Erreur / " + alert), alert);
            phone.Send("ok");
            phone.WaitUntil(s => !s.Contains("Alert:"), "alert closed");
        }

        [Fact]
        public void LineQuickPicksMatchPageAndClearingTheSlip()
        {
            using var phone = Jobs.SignedIn();
            OpenLigue1(phone);

            // 1 / 2 on two rows add, a second tap on 1 removes.
            phone.Tap("Tap Label \"1,85\"");
            phone.WaitFor(Cart(1));
            phone.Tap("Tap Label \"3,00\"");
            phone.WaitFor(Cart(2));
            phone.Tap("Tap Label \"1,85\"");
            phone.WaitFor(Cart(1));

            // The PSG - OM page, the Corners game, its draw added and removed.
            phone.Tap("Tap BoxView");
            phone.WaitFor("Label \"PSG - OM\"", "selected \"(Cotes standard)\"", "Label \"Total goals\"");
            phone.Send($"pick {phone.Number("selected \"(Cotes standard)\"")} 1");
            phone.WaitFor("selected \"(Corners)\"", "Row Label \"Draw\" | Label \"6,50\"");
            phone.Tap("Row Label \"Draw\"");
            phone.WaitFor(Cart(2));
            phone.Tap("Row Label \"Draw\"");
            phone.WaitFor(Cart(1));

            // The slip holds the Lyon pick; clearing it empties it.
            phone.Tap("Label \"Panier\"");
            phone.WaitFor("Row Label \"Lyon - Monaco\" | Label \"2\"", "Cote totale : 3");
            Assert.DoesNotContain("PSG - OM", phone.Screen);
            phone.Tap("Button \"Vider le panier\"");
            phone.WaitUntil(s => s.Contains("Alert: Vider le panier"), "clear confirmation");
            phone.Send("ok");
            phone.WaitFor("Votre panier est vide", Cart(0));
        }

        [Fact]
        public void LiveEventIsPolledAndSearchOpensAnEvent()
        {
            using var phone = Jobs.SignedIn();
            phone.Tap("Label \"En direct\"");
            phone.WaitFor("Label \"Football\"", "Label \"Tennis\"");
            phone.Tap("Label \"Football\"");
            phone.WaitFor("Row Label \"Lens - Nice\"", "Row Label \"Spurs - Villa\"");
            phone.Tap("Tap BoxView");
            phone.WaitFor("Label \"Lens - Nice\"", "selected \"(Cotes standard)\"", "Label \"Total goals\"");
            // The page loads twice on opening (the picker's first index reloads), and both loads may
            // toggle the first market; choosing Corners loads it once, with that market open.
            phone.Send($"pick {phone.Number("selected \"(Cotes standard)\"")} 1");
            var screen = phone.WaitFor("selected \"(Corners)\"", "Row Label \"Draw\" | Label \"6,00\"");
            var clock = Regex.Match(screen, @"Label ""Half \d \d+'""").Value;
            Assert.True(clock != "", screen);

            phone.Tap("Row Label \"Draw\"");
            phone.WaitFor(Cart(1));
            phone.Tap("Row Label \"Draw\"");
            phone.WaitFor(Cart(0));

            // The poll (every 10 s) moves the match clock on; the first market stays open.
            phone.WaitUntil(s => Regex.IsMatch(s, @"Label ""Half \d \d+'""") && !s.Contains(clock), "the clock moving on", seconds: 90);
            Assert.Contains("Row Label \"Draw\" | Label \"6,00\"", phone.Screen);
            // Once polled, the market collapses and opens again with its odds.
            phone.Tap("Button \"\"");
            phone.WaitUntil(s => !s.Contains("Row Label \"Draw\""), "market collapsed");
            phone.Tap("Button \"\"");
            phone.WaitUntil(s => s.Contains("Row Label \"Draw\" | Label \"6,00\""), "market open again before the next poll", seconds: 4);

            // Search from the live page, then open a result.
            phone.Tap("search.svg");
            phone.Type("placeholder \"Rechercher\"", "i");
            phone.WaitFor("Entry \"i\"");
            phone.Tap("search.svg");
            phone.WaitFor("Row Label \"Lens - Nice\"", "Row Label \"Spurs - Villa\"");
            phone.Tap("Row Label \"Spurs - Villa\"");
            phone.WaitFor("Label \"Spurs - Villa\"", "selected \"(Cotes standard)\"", "Label \"Match result\"");
        }

        [Fact]
        public void LiveQuickPickThatTheSiteRefusesStaysOutOfTheSlip()
        {
            // The site has ended the session, so it refuses the pick.
            using var phone = Jobs.SignedIn();
            Jobs.EndSession(phone);
            phone.Tap("Label \"En direct\"");
            phone.Tap("Label \"Football\"");
            phone.Tap("Tap Label \"1,55\"");
            phone.WaitFor("Alert: Erreur / Ce pari ne peut pas être placé.");
            Assert.Contains(Cart(0), phone.Screen);
        }

        /// <summary>The test's own setup: single bets of these stakes placed on the site.</summary>
        private static void PlaceBets(string user, params int[] stakes)
        {
            using var site = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() })
            { BaseAddress = new Uri("https://new.site.example") };
            void Post(string url, string body) =>
                site.PostAsync(url, new StringContent(body, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
            Post("/api/user/login/phone", $"{{\"phone\":\"{user}\",\"password\":\"{Jobs.Password}\"}}");
            foreach (var stake in stakes)
            {
                Post("/api/remote/panel/AddToBetslip", "{\"bigBetPointer\":\"E5000201-G1-O111\",\"LanguageCode\":\"fr\"}");
                Post("/api/bet/place_taldeno", $"{{\"need_calc\":true,\"data\":{{\"betAmount\":{stake},\"doAcceptOddsChanges\":true," +
                    $"\"list_bets\":[\"E5000201-G1-O111\"],\"realAmount\":{stake},\"systemIndex\":-1,\"lang\":\"fr\"}}}}");
            }
        }

        [Fact]
        public void BetSlipChecksTheStakeAndPlacesABetThatHistoryShows()
        {
            var user = Jobs.NewUser();
            PlaceBets(user, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21);
            using var phone = Jobs.SignIn(new PhoneSession(), user);
            phone.WaitFor("=== MainPage ===", "1324 HTG");
            OpenLigue1(phone);
            phone.Tap("Tap Label \"1,85\"");
            phone.WaitFor(Cart(1));
            phone.Tap("Tap Label \"3,00\"");
            phone.WaitFor(Cart(2));

            // Two selections, one removed, stakes out of the limits and over the balance.
            phone.Tap("Label \"Panier\"");
            phone.WaitFor("Row Label \"PSG - OM\"", "Row Label \"Lyon - Monaco\"", "Cote totale : 5,55");
            phone.Tap("Button \"X\"", phone.Screen.IndexOf("Lyon - Monaco") > phone.Screen.IndexOf("PSG - OM") ? 1 : 0);
            phone.WaitFor("Cote totale : 1,85", Cart(1));
            Assert.DoesNotContain("Lyon - Monaco", phone.Screen);
            var stake = phone.Number("placeholder \"10\"");
            phone.Send($"type {stake} 5");
            phone.Tap("Button \"Parier\"");
            Answer(phone, "Saisissez une mise valide.");
            phone.Send($"type {stake} 2000");
            phone.Tap("Button \"Parier\"");
            Answer(phone, "Fonds insuffisants.");
            phone.Send($"type {stake} 100");
            phone.WaitFor("Entry \"100\"");
            phone.Tap("Button \"Parier\"");
            phone.WaitFor("Votre panier est vide", Cart(0));
            phone.WaitUntil(s => s.Contains("Toast: Vos paris ont été placés."), "placed toast", inOutput: true);
            phone.WaitFor("1224 HTG");

            // The bet heads the history (expanded), collapses and expands; page 2 has the oldest.
            phone.Tap("hamburger_menu");
            phone.Tap("SideMenu.betsHistory.svg");
            phone.WaitFor("Label \"100\" | Label \"Code du pari", "Label \"Match result: PSG\"", "Picker \"\" selected none");
            phone.Tap("Button \"\"");
            phone.WaitUntil(s => !s.Contains("Match result: PSG"), "bet collapsed");
            phone.Tap("Button \"\"");
            phone.WaitFor("Label \"Match result: PSG\"");
            phone.Send($"pick {phone.Number("Picker \"\" selected none")} 1");
            phone.WaitFor("Label \"12\" | Label \"Code du pari", "Label \"11\" | Label \"Code du pari", "selected \"2\"");
            Assert.DoesNotContain("Label \"100\" | Label \"Code du pari", phone.Screen);

            // Ten more bets placed meanwhile: page 1 shows them, and the page list has a third page.
            PlaceBets(user, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40);
            phone.Send($"pick {phone.Number("selected \"2\"")} 0");
            phone.WaitFor("Label \"40\" | Label \"Code du pari", "Label \"31\" | Label \"Code du pari");
            phone.Tap("Picker \"\"");
            phone.WaitFor("(2) 3");
        }
    }
}
