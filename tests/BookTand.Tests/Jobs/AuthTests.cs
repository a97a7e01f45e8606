/*
 * End-to-end tests drive the Android-hosted app through AppDriver to check login, logout,
 * registration, fingerprint outcomes, backend version gating and logout after inactivity. Each
 * test starts a fresh app in a using block and acts on its pages. It then checks the session and
 * settings resolved from the Resolver, plus the dialogs and opened URIs recorded by Host. The
 * private helpers at the bottom share the login and logout routines and the dialog check, which
 * dismisses each dialog through its first button. Two tests change static state, the fingerprint
 * scan status or the inactivity limit, and reset it in a finally block so later tests see
 * Succeeded and five minutes again.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using AndroidHost;
using BookTand.Tests.Harness;
using Core.DomainServices;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Presentation.Forms.Business;
using Presentation.Forms.Resources;
using Presentation.Forms.ViewModels;
using Presentation.Forms.Views;
using Shared.Configuration;
using Xamarin.Forms;
using XLabs.Ioc;
using Xunit;

namespace BookTand.Tests.Jobs
{
    public class AuthTests
    {
        /// <summary>
        /// Display name of the seeded municipality most tests use; it has to match a picker item
        /// exactly, and it is also the value expected in the tracked analytics event.
        /// </summary>
        private const string Sydby = "Sydby Kommune";

        [Fact]
        public void LogInWithTheStoredMunicipalityAndActivationCodeShowsTheMainPage()
        {
            using (var app = AppDriver.Start())
            {
                // Registering, logging out and restarting means the login page can only show the
                // municipality and activation code that the first registration stored.
                app.LogInAsNewUser(Sydby, "0505821234", "Sydby2024", "SY7315");
                LogOut(app);
                app.Restart();

                var login = app.WaitForPage<LoginPage>();
                var viewModel = (LoginViewModel)login.BindingContext;
                // Polls, because the stored municipality is selected some time after the page
                // appears; the second argument names the awaited condition.
                app.WaitUntil(() => viewModel.SelectedMunicipality?.Name == Sydby, "the stored municipality");
                // View model values are read through OnMainThread so they come from the UI thread
                // the app writes them on.
                Assert.Equal("SY7315", app.OnMainThread(() => viewModel.UserDto.ActivationCode));

                // Switching to another municipality clears the activation code and changes the
                // theme colours; switching back restores Sydby's code and colours, so the code is
                // kept for its own municipality only.
                app.Pick(app.Find<Picker>(), "Nordby Kommune");
                app.WaitUntil(() => viewModel.LogoImageSource.EndsWith("nordby_logo.png"), "the logo of Nordby");
                Assert.Null(app.OnMainThread(() => viewModel.UserDto.ActivationCode));
                Assert.Equal(Color.FromHex("#1F5F8B"), app.OnMainThread(() => Application.Current.Resources["BackgroundColor"]));
                app.Pick(app.Find<Picker>(), Sydby);
                app.WaitUntil(() => viewModel.LogoImageSource.EndsWith("sydby_logo.png"), "the logo of Sydby");
                Assert.Equal("SY7315", app.OnMainThread(() => viewModel.UserDto.ActivationCode));
                Assert.Equal(Color.FromHex("#7B2D26"), app.OnMainThread(() => Application.Current.Resources["BackgroundColor"]));
                Assert.Equal(Color.FromHex("#A93226"), app.OnMainThread(() => Application.Current.Resources["ButtonBackgroundColor"]));
                // The logo must be a file that exists under the host's data directory, not a
                // remote source.
                Assert.StartsWith(Host.DataDirectory, Path.GetFullPath(viewModel.LogoImageSource));
                Assert.True(File.Exists(viewModel.LogoImageSource));

                // Only the CPR number and password are typed; the municipality and activation code
                // stay as the login page restored them.
                LogIn(app, "0505821234", "Sydby2024");

                app.WaitForPage<FrontPage>();
                Assert.IsType<MasterDetailMainPage>(app.OnMainThread(() => Application.Current.MainPage));
                // User 2001 gets journal and messages here because the fingerprint status is still
                // the default Succeeded.
                var session = Resolver.Resolve<ITK2UserSession>();
                Assert.Equal("2001", session.UserId);
                Assert.True(session.ShowJournalAndMessages);
                var settings = Resolver.Resolve<IAppVersionSettings>();
                Assert.True(settings.IsMunicipalityCompatibleWith28AndAbove && settings.HasConsentLicense);
                Assert.Equal(8, settings.MobileNumberMinLength);
                // The most recent analytics event must carry the municipality as its Municipality
                // property.
                Assert.Equal(Sydby, Microsoft.AppCenter.Analytics.Analytics.TrackedEvents.Last().Properties["Municipality"]);
                Assert.Empty(Host.Dialogs);
            }
        }

        [Fact]
        public void LogoutOnTheFrontPageAsksThenShowsTheLoginPage()
        {
            using (var app = AppDriver.Start())
            {
                app.LogInAsNewUser(Sydby, "0505821234", "Sydby2024", "SY7315");
                var front = app.WaitForPage<FrontPage>();

                // The front page is expected to have exactly one toolbar item, the logout; Single
                // fails if there are more.
                app.Tap(app.OnMainThread(() => front.ToolbarItems.Single()));
                Assert.Equal(AppResources.Common_Logout_DialogMessage, app.WaitForDialog().Message);
                // Cancelling the logout prompt leaves the user on the front page.
                app.Answer(AppResources.Common_Cancel_ButtonText);
                Assert.IsType<FrontPage>(app.CurrentPage);

                LogOut(app);
                // After logout the main page is the NavigationPage around the login page instead
                // of the master-detail page.
                Assert.IsType<NavigationPage>(app.OnMainThread(() => Application.Current.MainPage));
            }
        }

        [Fact]
        public void RegisterWithAScannedActivationCodeLogsIn()
        {
            // Clearing the recorded permission statuses means a Granted camera status afterwards
            // can only come from opening the scanner.
            PermissionsImplementation.Statuses.Clear();
            using (var app = AppDriver.Start())
            {
                app.OpenRegisterPage();
                app.Pick(app.Find<Picker>(), Sydby);
                app.Type(Field(app, AppResources.Common_User_Placeholder), "0505821234");
                app.Type(Field(app, AppResources.Common_Password_Placeholder), "Sydby2024");

                // The QR image is found by its file name and opens the scanner page.
                app.Tap(app.Find<Image>(i => (i.Source as FileImageSource)?.File == "qrcode.png"));
                var scanner = app.WaitForPage<ZXing.Net.Mobile.Forms.ZXingScannerPage>();
                Assert.Equal(PermissionStatus.Granted, PermissionsImplementation.Statuses[Permission.Camera]);
                // Scan runs on the UI thread; OnMainThread takes a function, so the lambda returns
                // a dummy true.
                app.OnMainThread(() =>
                {
                    scanner.Scan("SY7315");
                    return true;
                });
                app.WaitForPage<RegisterPage>();
                // The scanned text must land in the activation code field once the register page
                // is back.
                Assert.Equal("SY7315", app.OnMainThread(() => Field(app, AppResources.Common_ActivationCode_Placeholder).Text));

                // Toggling the page's only switch gives the approval whose absence
                // RegisterNeedsEveryFieldAndTheApprovedTerms reports.
                app.Toggle(app.Find<Switch>());
                // The register page's submit button carries the login button text.
                app.Tap(app.FindButton(AppResources.LoginPage_Login_ButtonText));

                app.WaitForPage<FrontPage>();
                Assert.Equal("2001", Resolver.Resolve<ITK2UserSession>().UserId);
                Assert.Empty(app.ShownDialogs);
            }
        }

        [Fact]
        public void EachMissingFieldAWrongPasswordAndForgotPasswordGiveTheirDialogs()
        {
            using (var app = AppDriver.Start())
            {
                OpenLoginPage(app);
                var login = app.FindButton(AppResources.LoginPage_Login_ButtonText);
                // Each tap reports only the first missing field, in the order municipality, user,
                // password, activation code; each dialog is dismissed before the next field is
                // filled.
                TapAndAssertDialog(app, login, Required(AppResources.Common_Municipality_Placeholder));
                app.Pick(app.Find<Picker>(), Sydby);
                TapAndAssertDialog(app, login, Required(AppResources.Common_User_Placeholder));
                app.Type(app.Find<Entry>("usernameEntry"), "0505821234");
                TapAndAssertDialog(app, login, Required(AppResources.Common_Password_Placeholder));
                app.Type(app.Find<Entry>("passwordEntry"), "Sydby2024");
                // The missing activation code has its own message instead of the formatted
                // required-field text.
                TapAndAssertDialog(app, login, AppResources.Common_ActivationCode_DialogMessage);
                TapAndAssertDialog(app, app.FindButton(AppResources.Loginpage_ForgotPassword_ButtonText), AppResources.LoginPage_ForgotPassword_DialogMessage);

                // The dialogs above are all answered, so a full registration can now start from
                // the same login page.
                app.LogInAsNewUser(Sydby, "0505821234", "Sydby2024", "SY7315");
                LogOut(app);
                // A wrong password shows the error dialog and keeps the user on the login page.
                LogIn(app, "0505821234", "Sydby2025");
                AssertDialog(app, AppResources.Common_UsernamePassword_ErrorMessage);
                Assert.IsType<LoginPage>(app.CurrentPage);
            }
        }

        [Fact]
        public void AFingerprintThatFailsGivesItsDialogAndLogsInWithoutJournalAndMessages()
        {
            // Each case gives a scan status, the dialog it should raise (null for none) and the
            // expected ShowJournalAndMessages; only Succeeded grants journal and messages, and
            // Canceled fails silently.
            var cases = new[]
            {
                (FingerprintAuthenticationResultStatus.Succeeded, (string)null, true),
                (FingerprintAuthenticationResultStatus.Failed, AppResources.Common_FingerPrintLoginAndroid_DialogMessage, false),
                (FingerprintAuthenticationResultStatus.TooManyAttempts, AppResources.Common_FingerPrintLoginAndroid_DialogMessage, false),
                (FingerprintAuthenticationResultStatus.NotAvailable, AppResources.Common_FingerPrintNotAvailable_DialogMessage, false),
                (FingerprintAuthenticationResultStatus.Canceled, null, false)
            };
            using (var app = AppDriver.Start())
            {
                app.LogInAsNewUser(Sydby, "0505821234", "Sydby2024", "SY7315");
                try
                {
                    foreach (var (status, dialog, journalAndMessages) in cases)
                    {
                        // Logging out before each case makes every login run a fresh fingerprint
                        // check with the status just set.
                        LogOut(app);
                        // Static, so it outlives this test; the finally block resets it.
                        CrossFingerprint.ScanStatus = status;
                        LogIn(app, "0505821234", "Sydby2024");
                        if (dialog != null)
                        {
                            AssertDialog(app, dialog);
                        }

                        // Every status, failed ones included, still ends on the front page with no
                        // dialog left open.
                        app.WaitForPage<FrontPage>();
                        Assert.Empty(Host.Dialogs);
                        Assert.Equal(journalAndMessages, Resolver.Resolve<ITK2UserSession>().ShowJournalAndMessages);
                    }
                }
                finally
                {
                    CrossFingerprint.ScanStatus = FingerprintAuthenticationResultStatus.Succeeded;
                }
            }
        }

        [Fact]
        public void ABackendBelowTwoSevenGetsNoMobileAppSettingsAfterOneThatHasThem()
        {
            using (var app = AppDriver.Start())
            {
                app.LogInAsNewUser(Sydby, "0505821234", "Sydby2024", "SY7315");
                // Sydby's backend supports the health scheme, so its menu has that entry.
                Assert.Contains("Helbredsskema", MenuTitles(app));
                LogOut(app);

                // Nordby's backend is older; logging in there must drop the settings the Sydby
                // login had loaded.
                app.LogInAsNewUser("Nordby Kommune", "1203901234", "Nordby2024", "NB4821");

                Assert.False(Resolver.Resolve<IAppVersionSettings>().IsMunicipalityCompatibleWith27AndAbove);
                Assert.False(Resolver.Resolve<IAppVersionSettings>().IsMunicipalityCompatibleWith28AndAbove);
                Assert.DoesNotContain("Helbredsskema", MenuTitles(app));
                // Neither the health scheme nor the profile entry may stay in the menu.
                Assert.DoesNotContain("Profil", MenuTitles(app));
            }
        }

        [Fact]
        public void TouchesKeepTheUserLoggedInUntilTheMaximumTimePassesWithoutOne()
        {
            LoggedInWithThreeSecondsBeforeLogout(app =>
            {
                // Four touches one second apart keep the app in use for about four seconds, longer
                // than the three-second limit, so each touch has to restart the countdown.
                for (var i = 0; i < 4; i++)
                {
                    Thread.Sleep(1000);
                    Host.Touch(() => { });
                }

                // Still on the front page right after the last touch; the login page must then
                // appear once three seconds pass with no touch.
                Assert.IsType<FrontPage>(app.CurrentPage);
                app.WaitForPage<LoginPage>();
            });
        }

        [Fact]
        public void ResumingAfterTheMaximumTimeAwayLogsOut()
        {
            LoggedInWithThreeSecondsBeforeLogout(app =>
            {
                // Half a second in the background is under the three-second limit, so resuming
                // keeps the front page.
                Host.SendToBackground();
                Thread.Sleep(500);
                Host.BringToForeground();
                // WaitIdle lets the resume handling finish before the current page is checked.
                Host.WaitIdle();
                Assert.IsType<FrontPage>(app.CurrentPage);

                Host.SendToBackground();
                // 3.2 seconds exceeds the three-second limit, so resuming must log out.
                Thread.Sleep(3200);
                Host.BringToForeground();
                Host.WaitIdle();
                Assert.IsType<LoginPage>(app.CurrentPage);
            });
        }

        [Fact]
        public void RegisterNeedsEveryFieldAndTheApprovedTerms()
        {
            using (var app = AppDriver.Start())
            {
                app.OpenRegisterPage();
                var register = app.FindButton(AppResources.LoginPage_Login_ButtonText);
                // Same order as the login page, but here the missing activation code uses the
                // required-field format, and terms approval is checked last.
                TapAndAssertDialog(app, register, Required(AppResources.Common_Municipality_Placeholder));
                app.Pick(app.Find<Picker>(), Sydby);
                TapAndAssertDialog(app, register, Required(AppResources.Common_User_Placeholder));
                app.Type(Field(app, AppResources.Common_User_Placeholder), "0505821234");
                TapAndAssertDialog(app, register, Required(AppResources.Common_Password_Placeholder));
                app.Type(Field(app, AppResources.Common_Password_Placeholder), "Sydby2024");
                TapAndAssertDialog(app, register, Required(AppResources.Common_ActivationCode_Placeholder));
                app.Type(Field(app, AppResources.Common_ActivationCode_Placeholder), "SY7315");
                TapAndAssertDialog(app, register, AppResources.RegisterPage_ApproveTerms_ErrorMessage);

                Assert.IsType<RegisterPage>(app.CurrentPage);
                // No session user id shows that none of the failed taps registered anyone.
                Assert.Null(Resolver.Resolve<ITK2UserSession>().UserId);
            }
        }

        [Fact]
        public void RegisterInfoButtonsShowTheirDialogsAndOfferTheRegisterUrl()
        {
            using (var app = AppDriver.Start())
            {
                var viewModel = (RegisterViewModel)app.OpenRegisterPage().BindingContext;
                TapCommand(app, viewModel.MunicipalityInfoCommand);
                AssertDialog(app, AppResources.Common_MunicipalityInfo_DialogText);
                TapCommand(app, viewModel.CprNoInfoCommand);
                AssertDialog(app, AppResources.Common_CprNoInfo_DialogText);
                TapCommand(app, viewModel.TermsCommand);
                AssertDialog(app, AppResources.Common_Terms_DialogText);
                TapCommand(app, viewModel.PasswordInfoCommand);
                // Before a municipality is picked, both the password and activation code info ask
                // for a municipality first.
                AssertDialog(app, AppResources.Common_SelectMunicipalityError_DialogMessage);
                TapCommand(app, viewModel.ActivationCodeInfoCommand);
                AssertDialog(app, AppResources.Common_SelectMunicipalityError_DialogMessage);

                app.Pick(app.Find<Picker>(), Sydby);
                // The count taken before the taps lets only URIs opened afterwards be checked.
                var opened = Host.OpenedUris.Count;
                TapCommand(app, viewModel.PasswordInfoCommand);
                Assert.Equal(AppResources.Common_PasswordInfo_DialogText, app.WaitForDialog().Message);
                // Declining the password info prompt opens nothing, so the single new URI below
                // must come from the activation code prompt's register URL button.
                app.Answer(AppResources.DialogService_PromptDialog_DefaultNegativeText);
                TapCommand(app, viewModel.ActivationCodeInfoCommand);
                Assert.Equal(AppResources.Common_ActivationCodeInfo_DialogText, app.WaitForDialog().Message);
                app.Answer(AppResources.Common_RegisterUrl_ButtonText);

                Assert.Equal(new Uri("https://sydby.example/tandpleje/tilmeld"), Host.OpenedUris.Skip(opened).Single());
            }
        }

        private static LoginPage OpenLoginPage(AppDriver app)
        {
            // Waits for the picker to be filled, because picking or typing earlier could act on an
            // empty municipality list.
            var login = app.WaitForPage<LoginPage>();
            var picker = app.Find<Picker>();
            app.WaitUntil(() => picker.Items.Count > 0, "the municipalities");
            return login;
        }

        /// <summary>Logs in on the login page with its stored municipality and activation code.</summary>
        private static void LogIn(AppDriver app, string cprNumber, string password)
        {
            // Does not set the municipality or wait for the result; callers check the following
            // page or dialog themselves.
            OpenLoginPage(app);
            app.Type(app.Find<Entry>("usernameEntry"), cprNumber);
            app.Type(app.Find<Entry>("passwordEntry"), password);
            app.Tap(app.FindButton(AppResources.LoginPage_Login_ButtonText));
        }

        /// <summary>Runs the test logged in as Mette, with the maximum inactive time set to three seconds.</summary>
        private static void LoggedInWithThreeSecondsBeforeLogout(Action<AppDriver> test)
        {
            // Set before the app starts so the started app picks up the three-second limit; the
            // finally restores five minutes even when the test fails.
            SharedConfigurationFactory.InactivityMinutesBeforeLogout = TimeSpan.FromSeconds(3);
            try
            {
                using (var app = AppDriver.Start())
                {
                    app.LogInAsNewUser(Sydby, "0505821234", "Sydby2024", "SY7315");
                    test(app);
                }
            }
            finally
            {
                SharedConfigurationFactory.InactivityMinutesBeforeLogout = TimeSpan.FromMinutes(5);
            }
        }

        private static void LogOut(AppDriver app)
        {
            // Needs the front page to be showing; confirms the logout prompt and waits until the
            // login page appears.
            var front = app.WaitForPage<FrontPage>();
            app.Tap(app.OnMainThread(() => front.ToolbarItems.Single()));
            app.Answer(AppResources.Common_Confirm_ButtonText);
            app.WaitForPage<LoginPage>();
        }

        /// <summary>
        /// The register page's entries are found by placeholder text, while the login page's are
        /// found by name.
        /// </summary>
        private static Entry Field(AppDriver app, string placeholder) => app.Find<Entry>(e => e.Placeholder == placeholder);

        private static void TapCommand(AppDriver app, ICommand command)
        {
            // Info buttons are views with a tap gesture recogniser, matched by reference equality
            // with the given command.
            app.Tap(app.Find<View>(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any(g => g.Command == command)));
        }

        /// <summary>
        /// Builds the required-field message by putting the field's placeholder text into the
        /// shared format string.
        /// </summary>
        private static string Required(string field) => string.Format(AppResources.Common_RequiredError_FormatString, field);

        private static void TapAndAssertDialog(AppDriver app, Button button, string message)
        {
            app.Tap(button);
            AssertDialog(app, message);
        }

        private static void AssertDialog(AppDriver app, string message)
        {
            var dialog = app.WaitForDialog();
            Assert.Equal(message, dialog.Message);
            // Answering the first button closes the dialog so the next step can reach the page.
            app.Answer(dialog.Buttons[0]);
        }

        private static string[] MenuTitles(AppDriver app)
        {
            // Casts the main page to the master-detail page, so this works only while logged in.
            var menu = app.OnMainThread(() => ((MasterPage)((MasterDetailMainPage)Application.Current.MainPage).Master).MenuListView);
            return app.Rows(menu).Cast<MasterPageItemViewModel>().Select(i => i.Title).ToArray();
        }
    }
}
