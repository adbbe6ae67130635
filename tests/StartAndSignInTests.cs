/*
 * Runs the app end to end through PhoneSession with users newly registered on the site. It covers
 * the first start and sign-in, a rejected password, and a sign-in kept across restarts until
 * logout. Each session is disposed at the end, which quits or kills the phone process.
 */
using System.IO;
using Xunit;

namespace EvdaRen.Tests
{
    public class StartAndSignInTests
    {
        [Fact]
        public void FirstStartShowsLoginPageAndSignInOpensMainPageWithBalance()
        {
            using var phone = new PhoneSession();
            // Waits until the login header and the sign-in button are both on the same complete
            // screen.
            var screen = phone.WaitFor("=== LoginPage ===", "Button \"Se connecter\"");
            Assert.Contains("placeholder \"Saisissez votre numéro de téléphone\"", screen);
            Assert.Contains("placeholder \"Mot de passe\" password", screen);

            Jobs.SignIn(phone, Jobs.NewUser());
            // A newly registered user is expected to see a balance of 1500 HTG on the main page.
            screen = phone.WaitFor("=== MainPage ===", "Label \"1500 HTG\"");
            Assert.Contains("Machines à sous", screen);
        }

        [Fact]
        public void WrongPasswordShowsTheSiteError()
        {
            using var phone = Jobs.SignIn(new PhoneSession(), Jobs.NewUser(), "wrong");
            // The site's error message appears in an alert, and the login page stays on screen.
            phone.WaitUntil(s => s.Contains("Alert: Erreur / Wrong phone or password"), "wrong password alert");
            Assert.Contains("=== LoginPage ===", phone.Screen);
        }

        [Fact]
        public void SecondStartStaysSignedInAndLogoutForgetsTheSignIn()
        {
            string dataDir;
            using (var phone = Jobs.SignedIn())
            {
                // Keeps the data directory so the next two starts run on the same stored data.
                dataDir = phone.DataDir;
                phone.Send("quit");
                Assert.True(phone.HasExited);
            }

            using (var phone = new PhoneSession(dataDir))
            {
                // The main page must open without signing in again.
                phone.WaitFor("=== MainPage ===", "Label \"1500 HTG\"");
                phone.Tap("hamburger_menu");
                phone.Tap("Déconnexion");
                phone.WaitUntil(s => s.Contains("Alert:"), "logout confirmation");
                // Confirms the logout alert.
                phone.Send("ok");
                phone.WaitFor("=== LoginPage ===");
                phone.Send("quit");
                Assert.True(phone.HasExited);
            }

            // After the logout, a third start on the same data must show the login page again.
            using (var phone = new PhoneSession(dataDir))
                phone.WaitFor("=== LoginPage ===");
        }
    }
}
