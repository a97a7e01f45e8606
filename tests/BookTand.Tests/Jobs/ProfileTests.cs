/*
 * Checks the profile page of the logged-in user's second person, Emma, through the running app. It
 * covers saving consent and contact choices, validating a mobile number with the code the test
 * server sent, and a page with no fingerprint. LogInAsMetteAtEmmasProfile returns a started driver
 * that the caller disposes. ComeBack leaves for the contact page and reopens the profile, so the
 * values read afterwards come from a newly loaded page. SwitchOf finds a switch through the label
 * in the same row.
 */
using System.Linq;
using AndroidHost;
using BookTand.Tests.Harness;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Presentation.Forms.Resources;
using Presentation.Forms.Views;
using Xamarin.Forms;
using Xunit;

namespace BookTand.Tests.Jobs
{
    public class ProfileTests
    {
        /// <summary>
        /// Label text that stays visible while the mobile number is unvalidated.
        /// </summary>
        private const string AwaitingValidation = "Mobil nummeret afventer validering";

        [Fact]
        public void AChangedProfileIsSavedAtTheBackendAndShownWhenComingBack()
        {
            using (var app = LogInAsMetteAtEmmasProfile())
            {
                app.Tap(app.FindButton("Læs mere"));
                var info = app.WaitForDialog();
                // Comparing the title and message as one tuple fails on either.
                Assert.Equal((AppResources.Common_Info_DialogTitle, AppResources.ProfilePage_Consent_Dialog), (info.Title, info.Message));
                app.Answer(AppResources.DialogService_PromptDialog_DefaultPositiveText);
                app.Toggle(SwitchOf(app, "SMS ved ny aftale"));
                app.Type(app.Find<Entry>(e => e.Placeholder == "Email"), "emma@sydby.example");
                // Checkbox "Option1" is checked here; after saving, the second of the two
                // checkboxes reads as checked.
                app.Check(app.Find<CheckBox>(c => c.AutomationId == "Option1"));

                // Saving shows two dialogs in turn: the confirm prompt, then the success message.
                app.Tap(app.CurrentPage.ToolbarItems.Single());
                Assert.Equal("Vil du gemme dine ændringer?", app.WaitForDialog().Message);
                app.Answer(AppResources.Common_Confirm_ButtonText);
                Assert.Equal("Dine ændringer er gemt.", app.WaitForDialog().Message);
                app.Answer("Ok");

                ComeBack(app);
                Assert.Equal("emma@sydby.example", app.Find<Entry>(e => e.Placeholder == "Email").Text);
                Assert.True(SwitchOf(app, "SMS ved ny aftale").IsToggled);
                // Expects exactly two checkboxes, with only the second checked.
                Assert.Equal(new[] { false, true }, app.OnMainThread(() => app.CurrentPage.Descendants().OfType<CheckBox>().Select(c => c.IsChecked).ToList()));
            }
        }

        [Fact]
        public void TheSmsCodeTheBackendMadeValidatesTheMobileNumberAndOtherCodesAreRefused()
        {
            using (var app = LogInAsMetteAtEmmasProfile())
            {
                var codeEntry = app.Find<Entry>(e => e.Placeholder == "Sms kode");
                var mobile = app.Find<Entry>(e => e.Placeholder == "Mobil");
                // Four digits is under the eight-digit minimum, so the number is refused before
                // any code is sent.
                app.Type(mobile, "4050");
                app.Tap(app.FindButton("Send kode"));
                Assert.Equal("Mobilnummeret skal have mindst 8 cifre.", app.WaitForDialog().Message);
                app.Answer(AppResources.DialogService_PromptDialog_DefaultPositiveText);
                // After a refused number the code entry stays hidden.
                Assert.False(codeEntry.IsVisible);

                app.Type(mobile, "40506080");
                app.Tap(app.FindButton("Send kode"));
                // A valid number makes the code entry visible right after the tap.
                Assert.True(codeEntry.IsVisible);
                // "0000" differs from the code the server sent, so validation is refused and the
                // number stays unvalidated.
                app.Type(codeEntry, "0000");
                app.Tap(app.FindButton("Valider"));
                Assert.Equal("Koden er ikke korrekt.", app.WaitForDialog().Message);
                app.Answer(AppResources.DialogService_PromptDialog_DefaultPositiveText);
                Assert.True(app.Find<Label>(l => l.Text == AwaitingValidation).IsVisible);

                // LastSmsCode is the code the test server made on the last send.
                app.Type(codeEntry, app.Server.LastSmsCode);
                app.Tap(app.FindButton("Valider"));
                Assert.False(app.Find<Label>(l => l.Text == AwaitingValidation).IsVisible);
                // A correct code hides both the waiting label and the code entry.
                Assert.False(codeEntry.IsVisible);

                ComeBack(app);
                // After reloading, the number is kept and shown as validated.
                Assert.Equal("40506080", app.Find<Entry>(e => e.Placeholder == "Mobil").Text);
                Assert.False(app.Find<Label>(l => l.Text == AwaitingValidation).IsVisible);
            }
        }

        [Fact]
        public void WithoutAFingerprintThePageSaysJournalAndMessagesAreNotAllowedAndOffersNoSave()
        {
            // ScanStatus is static and shared by every test, so the finally block restores
            // Succeeded even when an assertion fails.
            CrossFingerprint.ScanStatus = FingerprintAuthenticationResultStatus.Canceled;
            try
            {
                using (var app = AppDriver.Start())
                {
                    app.LogInAsNewUser("Sydby Kommune", "0505821234", "Sydby2024", "SY7315");
                    var page = app.OpenFromMenu<ProfilePage>("Profil");
                    // IsLoaded is awaited first so the checks below see the finished page, not one
                    // still loading.
                    app.WaitUntil(() => page.ViewModel.IsLoaded, "the profile");

                    Assert.True(app.Find<Label>(l => l.Text == AppResources.Common_MessagesAndJounalDisabled_LabelText).IsVisible);
                    Assert.False(app.Shows(app.Find<Picker>()));
                    // No toolbar items means the page offers no save.
                    Assert.Empty(app.CurrentPage.ToolbarItems);
                }
            }
            finally
            {
                CrossFingerprint.ScanStatus = FingerprintAuthenticationResultStatus.Succeeded;
            }
        }

        /// <summary>Mette's daughter Emma: consent options, mobile number not validated.</summary>
        private static AppDriver LogInAsMetteAtEmmasProfile()
        {
            // The caller owns the returned driver and must dispose it, as the tests do with using.
            var app = AppDriver.Start();
            app.LogInAsNewUser("Sydby Kommune", "0505821234", "Sydby2024", "SY7315");
            OpenProfileOfEmma(app);
            return app;
        }

        private static void OpenProfileOfEmma(AppDriver app)
        {
            var page = app.OpenFromMenu<ProfilePage>("Profil");
            app.WaitUntil(() => page.ViewModel.IsLoaded, "the persons");
            // Picking the person loads that person's profile; the picker is found only after the
            // page reports it has loaded.
            app.Pick(app.Find<Picker>(), "Emma Hansen");
        }

        /// <summary>Leaves the profile for the contact page and opens it again: a new page, loaded from the backend.</summary>
        private static void ComeBack(AppDriver app)
        {
            // Going to another page first makes the next menu open build a new profile page.
            app.OpenFromMenu<ContactPage>("Kontakt");
            OpenProfileOfEmma(app);
        }

        private static Switch SwitchOf(AppDriver app, string label)
        {
            // The row is the StackLayout that holds the label; Single fails if that row has no
            // switch or several.
            var row = app.Find<StackLayout>(s => s.Children.OfType<Label>().Any(l => l.Text == label));
            return app.OnMainThread(() => row.Children.OfType<Switch>().Single());
        }
    }
}
