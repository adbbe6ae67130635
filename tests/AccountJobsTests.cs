/*
 * Drives the app through its account screens by tapping, typing and sending commands to a
 * PhoneSession, then waiting on the text it prints for each screen. The tests cover signing up and
 * editing the profile, restarting on a stored sign-in whose session the site has ended,
 * requesting, filtering and cancelling a withdrawal, and changing the password. Each test starts
 * its own phone. The balances they expect count from the 1500 HTG a fresh account shows. Screens
 * are matched as text, so quoted labels, trailing spaces included, must match what the app prints.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace EvdaRen.Tests
{
    public class AccountJobsTests
    {
        [Fact]
        public void RegisterThenProfileBalanceAndEditingTheProfile()
        {
            // Sign up from LoginPage; a 7-digit phone is refused, then a confirmation that differs
            // from the password; 8 digits and the same password register and sign in.
            using var phone = new PhoneSession();
            phone.WaitFor("=== LoginPage ===");
            phone.Tap("Button \"S'inscrire\"");
            phone.WaitFor("=== RegisterPage ===");
            // The leading 3 plus a draw from 1000000 to 9999998 gives an eight-character phone,
            // and Substring(0, 7) keeps it one digit short for the first, refused attempt.
            var user = "3" + Random.Shared.Next(1000000, 9999999);
            phone.Type("placeholder \"Numéro de téléphone\"", user.Substring(0, 7));
            phone.Type("placeholder \"Mot de passe\"", Jobs.Password);
            // The wrong confirmation is kept until the phone length alert has been answered, so
            // the second attempt fails on the mismatch alone.
            phone.Type("Confirmer le mot de passe", "secret43");
            phone.Type("Nom complet", "Marie Lafleur");
            phone.Tap("Créer mon compte");
            phone.WaitFor("Alert: Erreur / Le numéro de téléphone doit comporter 8 chiffres.");
            phone.Send("ok");
            phone.Type("placeholder \"Numéro de téléphone\"", user);
            phone.Tap("Créer mon compte");
            phone.WaitFor("Alert: Erreur / Les mots de passe ne correspondent pas.");
            phone.Send("ok");
            phone.Type("Confirmer le mot de passe", Jobs.Password);
            phone.Tap("Créer mon compte");
            phone.WaitFor("=== MainPage ===", "Label \"1500 HTG\"");

            // The wallet opens the profile; the side menu shows the name and balance and opens it too.
            phone.Tap("wallet.svg");
            phone.WaitFor("TextCell \"Nom et prénom\" \"Marie Lafleur \"", $"TextCell \"Numéro de téléphone\" \"{user}\"",
                "TextCell \"Adresse\" \"Aucune information\"");
            phone.Tap("hamburger_menu");
            phone.WaitFor("=== SideMenuPage ===", "Label \"Marie Lafleur \"", "Label \"1500 HTG\"");
            phone.Tap("Mon profil");
            phone.WaitFor("=== MainPage ===", "TextCell \"Devise\" \"HTG\"");

            // Edit -> save shows a toast and the profile shows the new values; cancel keeps them.
            phone.Tap("Button \"Modifier\"");
            phone.WaitFor("=== EditUserInformationPage ===");
            // Number picks by position among matching elements: the first Entry takes the document
            // number and the second, index 1, the address, matching the two cells checked after
            // saving.
            phone.Send($"type {phone.Number("Entry")} HT-4471");
            phone.Send($"type {phone.Number("Entry", 1)} 12 Rue Geffrard");
            phone.Tap("Button \"Enregistrer\"");
            phone.WaitUntil(o => o.Contains("Toast: Vos informations ont été mises à jour."), "saved toast", inOutput: true);
            phone.WaitFor("=== MainPage ===", "TextCell \"Numéro de pièce d'identité\" \"HT-4471\"", "TextCell \"Adresse\" \"12 Rue Geffrard\"");
            phone.Tap("Button \"Modifier\"");
            phone.WaitFor("=== EditUserInformationPage ===");
            phone.Send($"type {phone.Number("Entry")} XX-0000");
            phone.Tap("Button \"Annuler\"");
            var screen = phone.WaitFor("=== MainPage ===", "TextCell \"Numéro de pièce d'identité\" \"HT-4471\"");
            Assert.DoesNotContain("XX-0000", screen);
        }

        [Fact]
        public void ProfileOfASessionTheSiteEndedStopsLoading()
        {
            // A stored sign-in whose session the site has ended; the profile fails to load on
            // the next start and the header stops its spinner.
            string dataDir;
            // The first phone is disposed at the end of this block before the second starts on the
            // same data directory, so the second start reads the sign-in the first one stored.
            using (var phone = Jobs.SignedIn())
            {
                dataDir = phone.DataDir;
                Jobs.EndSession(phone);
            }
            // With the session gone the profile request fails, and the header shows 0 HTG beside
            // the wallet instead of a balance.
            using (var phone = new PhoneSession(dataDir))
                phone.WaitFor("=== MainPage ===", "wallet.svg\" | Label \"0 HTG\"");
        }

        [Fact]
        public void WithdrawThenSeeItInTheHistoryAndCancelIt()
        {
            // Cashiers, an amount of 0 does nothing, 250 is requested and leaves the balance.
            using var phone = Jobs.SignedIn();
            phone.Tap("hamburger_menu");
            phone.Tap("Label \"Retrait\"");
            phone.Tap("Picker \"Caissier\"");
            phone.WaitFor("Picker: Caissier", "(0) ", "(1) ");
            phone.Send("pick 1");
            phone.WaitUntil(s => s.Contains("Picker \"Caissier\" selected \"") && !s.Contains("Picker: "), "cashier chosen");
            // An amount of 0 brings no alert, so the only confirmation awaited is for 250; 1500 -
            // 250 = 1250 is then what the header and the side menu show.
            phone.Type("Saisissez le montant", "0");
            phone.Tap("Demander un retrait");
            phone.Type("Saisissez le montant", "250");
            phone.Tap("Demander un retrait");
            phone.WaitFor("Alert: Retrait / Votre demande de retrait a été envoyée.");
            phone.Send("ok");
            phone.WaitFor("wallet.svg\" | Label \"1250 HTG\"");
            phone.Tap("hamburger_menu");
            phone.WaitFor("=== SideMenuPage ===", "Label \"1250 HTG\"");

            // The history shows the one withdrawal and the first payment; the end date picker filters.
            phone.Tap("Historique des opérations");
            var screen = phone.WaitFor("Montant : 250", "Montant : 1500", "Button \"X\"");
            // Exactly one row is labelled Retrait, the 250 request; the 1500 line is the payment
            // the site records when the account is created.
            Assert.Single(screen.Split('\n'), l => l.Contains("Label \"Retrait\""));
            // Each DatePicker prints its date in brackets, start first. Moving the second picker
            // to dates[0] leaves both pickers on one date and no Montant rows. Moving it back to
            // dates[1] brings both rows back.
            var dates = Regex.Matches(screen, @"DatePicker ""[^""]*"" \((\d{4}-\d\d-\d\d)\)").Select(m => m.Groups[1].Value).ToList();
            phone.Send($"pick {phone.Number("DatePicker", 1)} {dates[0]}");
            phone.WaitUntil(s => !s.Contains("Montant") && Regex.Matches(s, $@"\({dates[0]}\)").Count == 2, "empty week");
            phone.Send($"pick {phone.Number("DatePicker", 1)} {dates[1]}");
            phone.WaitFor("Montant : 250", "Montant : 1500");

            // The X cancels the open withdrawal and the site gives the amount back.
            phone.Tap("Button \"X\"");
            screen = phone.WaitFor("Label \"Annulé\"", "wallet.svg\" | Label \"1500 HTG\"");
            Assert.DoesNotContain("Button \"X\"", screen);
        }

        [Fact]
        public void ChangePasswordRefusesAWrongOldOneThenTheNewOneSignsIn()
        {
            var user = Jobs.NewUser();
            using var phone = Jobs.SignIn(new PhoneSession(), user);
            phone.WaitFor("=== MainPage ===", "Label \"1500 HTG\"");
            phone.Tap("hamburger_menu");
            phone.Tap("Changer le mot de passe");
            phone.Type("Ancien mot de passe", "wrong123");
            phone.Type("Nouveau mot de passe", "fresh987");
            phone.Tap("Button \"Enregistrer\"");
            phone.WaitFor("Alert: Erreur / Mot de passe incorrect.");
            phone.Send("ok");
            phone.Type("Ancien mot de passe", Jobs.Password);
            // A type command with no text empties the new password entry, so this save is tried
            // with an empty new password and must fail with its own alert.
            phone.Send($"type {phone.Number("Nouveau mot de passe")}");
            phone.Tap("Button \"Enregistrer\"");
            phone.WaitFor("Alert: Erreur / Impossible de changer le mot de passe.");
            phone.Send("ok");
            phone.Type("Nouveau mot de passe", "fresh987");
            phone.Tap("Button \"Enregistrer\"");
            phone.WaitFor("Alert:  / Mot de passe modifié avec succès.");
            phone.Send("ok");

            phone.Tap("hamburger_menu");
            phone.Tap("Déconnexion");
            phone.WaitUntil(s => s.Contains("Alert: Déconnexion"), "logout confirmation");
            phone.Send("ok");
            // The old password no longer signs in, so the sign-in error appears; the new one then
            // reaches the main page with the balance unchanged.
            Jobs.SignIn(phone, user);
            phone.WaitFor("Alert: Erreur / Wrong phone or password");
            phone.Send("ok");
            Jobs.SignIn(phone, user, "fresh987");
            phone.WaitFor("=== MainPage ===", "Label \"1500 HTG\"");
        }
    }
}
