/*
 * Tests cover the front page's reminder list, the About page, the menu and what tapping each kind
 * of reminder does. Expected values come from seed.json in the test output folder through Seed, so
 * changing the seed changes the expectations. LogInAs registers the municipality's first seeded
 * user and returns the reminder list once it has items, and TapReminder selects a row by reminder
 * Id. After each tap the tests answer the dialog and check the current page, the detail's
 * navigation stack and whether the list's selection is cleared.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using BookTand.Tests.Harness;
using Core.DomainModels;
using Core.DomainServices;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Presentation.Forms;
using Presentation.Forms.Renderers;
using Presentation.Forms.Resources;
using Presentation.Forms.ViewModels;
using Presentation.Forms.Views;
using Xamarin.Forms;
using XLabs.Ioc;
using Xunit;

namespace BookTand.Tests.Jobs
{
    /// <summary>Jobs 4 (front page), 5 (About) and 6 (menu), and the branches of a reminder tap.</summary>
    public class FrontTests
    {
        private const string Sydby = "Sydby Kommune";
        private const string Nordby = "Nordby Kommune";

        [Fact]
        public void TheFrontPageListsTheFamilysRemindersUnderTheLogoAndATapOpensTheMessagesOfThePatient()
        {
            using (var app = AppDriver.Start())
            {
                var list = LogInAs(app, Sydby);

                // Mette (2001) sees her own reminders and those of Emma (2002) and Oliver (2003), newest first.
                var seed = Seed(Sydby).GetProperty("Reminders").EnumerateArray()
                    .Where(r => r.GetProperty("PersonId").GetInt32() != 2004)
                    .OrderByDescending(r => r.GetProperty("Date").GetDateTime()).Select(r => r.GetProperty("Id").GetInt32());
                Assert.Equal(seed, app.Rows(list).Cast<ReminderViewModel>().Select(r => r.Id));
                // These types have their own cells, named type plus "ViewCell", for example
                // HealthSchemeViewCell; any other type must use ReminderViewCell.
                var templated = new[] { ReminderType.HealthScheme, ReminderType.Reminder, ReminderType.BookingNeed, ReminderType.Continuation, ReminderType.Document, ReminderType.TopLevel, ReminderType.Consent };
                // TemplatedItems gives the cells created for the list, read on the UI thread.
                Assert.All(app.OnMainThread(() => ((ITemplatedItemsView<Cell>)list).TemplatedItems.ToList()), cell =>
                {
                    var type = ((ReminderViewModel)cell.BindingContext).ReminderType;
                    Assert.Equal(templated.Contains(type) ? type + "ViewCell" : "ReminderViewCell", cell.GetType().Name);
                });

                var header = (View)list.Header;
                var logo = app.OnMainThread(() => header.Descendants().OfType<Image>().Single());
                Assert.True(File.Exists(((FileImageSource)logo.Source).File));
                // The logo file path must end with the seed's Logo name, and its container must
                // have the seed's background colour.
                Assert.EndsWith(Seed(Sydby).GetProperty("Logo").GetString(), ((FileImageSource)logo.Source).File);
                Assert.Equal(Color.FromHex(Seed(Sydby).GetProperty("LogoBackgroundColor").GetString()), app.OnMainThread(() => ((View)logo.Parent).BackgroundColor));
                var session = Resolver.Resolve<ITK2UserSession>();
                Assert.True(session.ShowAppointmentPage && session.ShowJournalPage && session.ShowContactPage);

                // Reminder 9 asks whether to read the messages; confirming opens the message list
                // titled with the patient's name and clears the selection.
                TapReminder(app, 9);
                var dialog = app.WaitForDialog();
                Assert.Equal((AppResources.Common_Reminder_DialogTitle, "Ny besked til Emma"), (dialog.Title, dialog.Message));
                app.Answer(AppResources.Common_ReminderReadMessages_DialogMessage);
                Assert.Equal("Emma Hansen", app.WaitForPage<MessagesListPage>().Title);
                Assert.Null(app.OnMainThread(() => list.SelectedItem));
            }
        }

        [Fact]
        public void TheInfoIconOnTheFrontPageOpensAboutWithTheVersionsTheServersReport()
        {
            using (var app = AppDriver.Start())
            {
                var list = LogInAs(app, Sydby);
                // The info icon is the only CustomLabel in the header.
                app.Tap(app.OnMainThread(() => ((View)list.Header).Descendants().OfType<CustomLabel>().Single()));

                var about = app.WaitForPage<AboutPage>();
                app.WaitUntil(() => ((AboutViewModel)about.BindingContext).WebApiVersion != null, "the versions");
                // The app version is the informational version of the Android activity's assembly;
                // the settings API version is at the seed's top level, while the web API version
                // is per municipality.
                var versionName = typeof(Presentation.Forms.Droid.MainActivity).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
                var settingsApiVersion = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json"))).RootElement.GetProperty("SettingsApiVersion").GetString();
                Assert.Equal(
                    new[] { "App: " + versionName, "Web Api: " + Seed(Sydby).GetProperty("ApiVersion").GetString(), "Settings Api: " + settingsApiVersion, "Environment: Production" },
                    app.OnMainThread(() => about.Descendants().OfType<Label>().Skip(1).Select(l => l.Text).ToList()));
            }
        }

        [Fact]
        public void TheMenuOpensEachPageInTheDetailAndCloses()
        {
            using (var app = AppDriver.Start())
            {
                LogInAs(app, Sydby);
                var main = app.OnMainThread(() => (FlyoutPage)Application.Current.MainPage);
                var menu = ((MasterPage)main.Flyout).MenuListView;
                var expected = new[]
                {
                    (AppResources.FrontPage_FrontPage_PageTitle, typeof(FrontPage)), (AppResources.AppointmentsPage_Appointments_PageTitle, typeof(AppointmentsPage)),
                    ("Profil", typeof(ProfilePage)), ("Helbredsskema", typeof(HealthPage)), (AppResources.MessagesPage_Messages_PageTitle, typeof(MessagesPage)),
                    (AppResources.JournalPage_Journal_PageTitle, typeof(JournalPage)), (AppResources.TabbedPage_Contact_PageTitle, typeof(ContactPage)),
                };
                // The menu titles must appear exactly in the expected order.
                Assert.Equal(expected.Select(e => e.Item1), app.Rows(menu).Cast<MasterPageItemViewModel>().Select(i => i.Title));

                // Zip pairs each menu row with its expected page; the flyout is opened before
                // every tap.
                foreach (var (item, (_, page)) in app.Rows(menu).Zip(expected))
                {
                    app.OnMainThread(() => main.IsPresented = true);
                    app.TapRow(menu, item);
                    app.WaitUntil(() => app.CurrentPage.GetType() == page, page.Name);
                    Assert.False(app.OnMainThread(() => main.IsPresented));
                    // After each tap the flyout is closed and the detail holds one page, so the
                    // menu replaces the detail instead of pushing onto it.
                    Assert.Single(app.OnMainThread(() => main.Detail.Navigation.NavigationStack));
                }

                Assert.Empty(app.ShownDialogs);
            }
        }

        /// <summary>Ids of Mette's reminders: 12 journal, 11 appointment, 2 health scheme, 13 profile.</summary>
        [Theory]
        [InlineData(12, typeof(JournalListPage), false)]
        [InlineData(11, typeof(AppointmentNeedsPage), true)]
        [InlineData(2, typeof(HealthPage), false)]
        [InlineData(13, typeof(ProfilePage), false)]
        public void AConfirmedReminderOpensThePageOfItsType(int reminderId, Type page, bool replacesTheDetail)
        {
            using (var app = AppDriver.Start())
            {
                var list = LogInAs(app, Sydby);
                TapReminder(app, reminderId);

                var dialog = app.WaitForDialog();
                // The last button carries the default positive text, while the test answers the
                // first button to open the page.
                Assert.Equal(AppResources.DialogService_PromptDialog_DefaultPositiveText, dialog.Buttons.Last());
                app.Answer(dialog.Buttons[0]);
                app.WaitUntil(() => app.CurrentPage.GetType() == page, page.Name);
                var stack = app.OnMainThread(() => ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.NavigationStack.ToList());
                // A replaced detail has one page on its stack; otherwise the target is pushed on
                // top of the front page, giving two.
                Assert.Equal(replacesTheDetail ? 1 : 2, stack.Count);
                Assert.Null(app.OnMainThread(() => list.SelectedItem));
                // No dialog may follow the first one.
                Assert.Empty(app.ShownDialogs.Skip(1));
            }
        }

        /// <summary>15 is a plain (Default) reminder; 12, a journal reminder, is declined.</summary>
        [Theory]
        [InlineData(15)]
        [InlineData(12)]
        public void AReminderWithoutAPageOrADeclinedOneStaysOnTheFrontPage(int reminderId)
        {
            using (var app = AppDriver.Start())
            {
                var list = LogInAs(app, Sydby);
                TapReminder(app, reminderId);

                // Answering with the default positive text closes the dialog; neither reminder
                // then leaves the front page or keeps its selection.
                Assert.Equal(AppResources.Common_Reminder_DialogTitle, app.WaitForDialog().Title);
                app.Answer(AppResources.DialogService_PromptDialog_DefaultPositiveText);
                Assert.IsType<FrontPage>(app.CurrentPage);
                Assert.Null(app.OnMainThread(() => list.SelectedItem));
                Assert.Empty(AndroidHost.Host.Dialogs);
            }
        }

        /// <summary>Without the fingerprint the journal is refused, in the words of the backend's version.</summary>
        [Theory]
        [InlineData(Sydby, 12)]
        [InlineData(Nordby, 102)]
        public void AJournalReminderIsRefusedWhenTheFingerprintDidNotAuthenticate(string municipality, int journalReminderId)
        {
            // Static; the finally block puts back Succeeded for the other tests.
            CrossFingerprint.ScanStatus = FingerprintAuthenticationResultStatus.Failed;
            try
            {
                using (var app = AppDriver.Start())
                {
                    var list = LogInAs(app, municipality);
                    TapReminder(app, journalReminderId);

                    var dialog = app.WaitForDialog();
                    // The refusal text depends on the backend: Sydby gets the general text, Nordby
                    // the variant for older backends.
                    var message = municipality == Sydby ? AppResources.Common_MessagesAndJounalDisabled_LabelText : AppResources.Common_MessagesAndJounalDisabled27_LabelText;
                    Assert.Equal((AppResources.Common_FingerprintMissing_DialogTitle, message), (dialog.Title, dialog.Message));
                    app.Answer(AppResources.DialogService_PromptDialog_DefaultPositiveText);
                    Assert.IsType<FrontPage>(app.CurrentPage);
                    Assert.Null(app.OnMainThread(() => list.SelectedItem));
                }
            }
            finally
            {
                CrossFingerprint.ScanStatus = FingerprintAuthenticationResultStatus.Succeeded;
            }
        }

        [Fact]
        public void ABackendBelow27OffersNeitherProfileNorHealthScheme()
        {
            using (var app = AppDriver.Start())
            {
                LogInAs(app, Nordby);
                // Reminder 103 belongs to the older backend, which shows an info dialog instead of
                // opening the profile or the health scheme.
                TapReminder(app, 103);

                var dialog = app.WaitForDialog();
                Assert.Equal((AppResources.Common_Info_DialogTitle, AppResources.Common_ProfileAndHealthSchemeDisabled_LabelText), (dialog.Title, dialog.Message));
                app.Answer(AppResources.DialogService_PromptDialog_DefaultPositiveText);
                Assert.IsType<FrontPage>(app.CurrentPage);
                var menu = app.OnMainThread(() => ((MasterPage)((FlyoutPage)Application.Current.MainPage).Flyout).MenuListView);
                // The menu lists neither target type either.
                Assert.DoesNotContain(app.Rows(menu).Cast<MasterPageItemViewModel>(), i => i.TargetType == typeof(ProfilePage) || i.TargetType == typeof(HealthPage));
            }
        }

        /// <summary>
        /// Registers on this device as the municipality's first seeded user (answering the login's
        /// fingerprint messages) and gives the front page's reminder list once it is loaded.
        /// </summary>
        private static ListView LogInAs(AppDriver app, string municipality)
        {
            // The first entry in the municipality's seeded Users list is the user who registers.
            var user = Seed(municipality).GetProperty("Users")[0];
            app.LogInAsNewUser(municipality, user.GetProperty("CprNumber").GetString(), user.GetProperty("Password").GetString(),
                user.GetProperty("ActivationCode").GetString(), confirmDialogs: true);
            var list = app.Find<ListView>("remindersListView");
            // A non-null ItemsSource means the reminders have been loaded.
            app.WaitUntil(() => list.ItemsSource != null, "the reminders");
            return list;
        }

        private static void TapReminder(AppDriver app, int id)
        {
            var list = app.Find<ListView>("remindersListView");
            // Single fails if the id is missing from the list or appears twice.
            app.TapRow(list, app.Rows(list).Cast<ReminderViewModel>().Single(r => r.Id == id));
        }

        private static JsonElement Seed(string municipality)
        {
            // The file is read again on every call; Single fails if no seeded municipality has the
            // given name.
            var seed = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            return seed.RootElement.GetProperty("Municipalities").EnumerateArray().Single(m => m.GetProperty("Name").GetString() == municipality);
        }
    }
}
