/*
 * Drives the whole app through AppDriver against the harness backend to check the health scheme
 * page. Each test logs in as a new user, opens the page from the menu and waits for the person
 * picker to select its first entry before touching anything. The helpers find controls by
 * AutomationId: answer switches and note or medication entries are keyed by question number. The
 * doctor's entries and the confirmation switch carry no AutomationId. Save taps the page's single
 * toolbar item and confirms the prompt, and Refusal reads and dismisses the error dialog that
 * follows.
 */
using System.Linq;
using BookTand.Tests.Harness;
using Presentation.Forms.Resources;
using Presentation.Forms.Views;
using Xamarin.Forms;
using Xunit;

namespace BookTand.Tests.Jobs
{
    public class HealthSchemeTests
    {
        /// <summary>
        /// Menu text that every test here uses to open the health page.
        /// </summary>
        private const string Menu = "Helbredsskema";

        [Fact]
        public void AnEditedHealthSchemeIsSavedAndShownWhenComingBack()
        {
            using (var app = AppDriver.Start())
            {
                app.LogInAsNewUser("Sydby Kommune", "0505821234", "Sydby2024", "SY7315");
                app.OpenFromMenu<HealthPage>(Menu);
                var picker = app.Find<Picker>();
                // SelectedIndex reaching 0 means the persons have loaded and the first is
                // selected; reading Items before that could see an empty list.
                app.WaitUntil(() => picker.SelectedIndex == 0, "the persons");
                // On a 2.8 backend Oliver, whose records are not shared with his mother, is left out.
                Assert.Equal(new[] { "Mette Hansen", "Emma Hansen" }, app.OnMainThread(() => picker.Items.ToList()));
                // Picking a person loads that person's scheme, so the doctor fields now hold the
                // second person's values.
                app.Pick(picker, "Emma Hansen");
                Assert.Equal(new[] { "Lægehuset Sydby", "75 00 00 01" }, DoctorsFields(app).Select(e => e.Text));
                // Back to the first person, whose scheme is the one edited and saved below.
                app.Pick(picker, "Mette Hansen");
                Assert.Equal("Dagligt", Field(app, 0, "Note").Text);

                // The switch without an AutomationId is the confirmation that Save checks first;
                // without it the save is refused, as the second test shows.
                app.Toggle(app.Find<Switch>(s => s.AutomationId == null));
                app.Type(DoctorsFields(app)[0], "Lægehuset Havnegade");
                app.Type(DoctorsFields(app)[1], "75 12 34 56");
                app.Type(app.Find<Editor>(), "Ring før besøg");
                // A yes to question 1 makes a note required, so the note is filled before saving.
                app.Toggle(Answer(app, 1));
                app.Type(Field(app, 1, "Note"), "Penicillin");
                app.Type(Field(app, 1, "Medication"), "Antihistamin");
                Save(app);
                Assert.Equal("Dine ændringer er gemt.", app.WaitForDialog().Message);
                app.Answer("Ok");

                // Leaving for the front page and opening the menu entry again builds a fresh page,
                // so the checks below read saved values rather than the old controls.
                app.OpenFromMenu<FrontPage>(AppResources.FrontPage_FrontPage_PageTitle);
                app.OpenFromMenu<HealthPage>(Menu);
                app.WaitUntil(() => app.Find<Picker>().SelectedIndex == 0, "the persons");
                Assert.Equal(new[] { "Lægehuset Havnegade", "75 12 34 56" }, DoctorsFields(app).Select(e => e.Text));
                Assert.Equal("Ring før besøg", app.Find<Editor>().Text);
                Assert.True(Answer(app, 1).IsToggled);
                Assert.Equal(new[] { "Penicillin", "Antihistamin" }, new[] { Field(app, 1, "Note").Text, Field(app, 1, "Medication").Text });
                // After a successful save the confirmation switch is no longer shown.
                Assert.False(app.Shows(app.Find<Switch>(s => s.AutomationId == null)));
            }
        }

        [Fact]
        public void SaveChecksConfirmationThenANoteForEveryYesThenNoteLengthThenTheDoctorsName()
        {
            using (var app = AppDriver.Start())
            {
                app.LogInAsNewUser("Sydby Kommune", "0505821234", "Sydby2024", "SY7315");
                app.OpenFromMenu<HealthPage>(Menu);
                app.WaitUntil(() => app.Find<Picker>().SelectedIndex == 0, "the persons");
                app.Toggle(Answer(app, 1));
                // 1001 characters is one over the 1000 limit, so the length check fails once the
                // earlier checks pass.
                app.Type(Field(app, 1, "Note"), new string('x', 1001));
                // A yes to question 2 with no note makes the note-for-every-yes check fail after
                // confirmation is given.
                app.Toggle(Answer(app, 2));

                // Each refusal names the first check that fails; mending it brings up the next.
                Save(app);
                Assert.Equal("Det skal bekræftes at opdateringen til helbredsskemaet er læst.", Refusal(app));
                app.Toggle(app.Find<Switch>(s => s.AutomationId == null));
                Save(app);
                Assert.Equal("Er spørgsmålet besvaret med 'Ja' skal der udfyldes en bemærkning.", Refusal(app));
                // Clearing question 2's yes leaves question 1's overlong note as the next failure.
                app.Toggle(Answer(app, 2));
                Save(app);
                Assert.Equal("Bemærkingsfeltet må max være 1000 karakterer.", Refusal(app));
                // A short note passes the length check, leaving the doctor's name as the one that
                // fails.
                app.Type(Field(app, 1, "Note"), "Penicillin");
                Save(app);
                Assert.Equal("Lægens navn skal være udfyldt.", Refusal(app));
            }
        }

        /// <summary>
        /// One run per row: the login's CPR number and activation code, and whether a confidential
        /// switch is expected. The first row is the user of the other tests and expects none; the
        /// second expects exactly one, toggled on.
        /// </summary>
        [Theory]
        [InlineData("0505821234", "SY7315", false)]
        [InlineData("1208081234", "SY4417", true)]
        public void OnlyAnUnder18UserMayMarkAnswersOfTheOwnSchemeConfidential(string cprNumber, string activationCode, bool shown)
        {
            using (var app = AppDriver.Start())
            {
                app.LogInAsNewUser("Sydby Kommune", cprNumber, "Sydby2024", activationCode);
                app.OpenFromMenu<HealthPage>(Menu);
                // Switches whose AutomationId ends in "Confidential" are collected only after the
                // persons have loaded, so an empty list is a real absence.
                app.WaitUntil(() => app.Find<Picker>().SelectedIndex == 0, "the persons");
                // Oliver's one answer is kept confidential at the backend.
                Assert.Equal(shown ? new[] { true } : new bool[0],
                    app.OnMainThread(() => app.CurrentPage.Descendants().OfType<Switch>().Where(s => s.AutomationId?.EndsWith("Confidential") == true).Select(s => s.IsToggled).ToList()));
            }
        }

        [Fact]
        public void WithoutAccessThePageShowsItsNoAccessText()
        {
            using (var app = AppDriver.Start())
            {
                // This login has no health scheme access at the harness backend.
                app.LogInAsNewUser("Sydby Kommune", "1709891234", "Sydby2024", "SY9902");
                var page = app.OpenFromMenu<HealthPage>(Menu);
                // Waits for the no-access label instead of the picker, because the picker never
                // appears for this user.
                app.WaitUntil(() => app.Shows(app.Find<Label>(l => l.Text == AppResources.Common_NoHealthSchemeAccess_LabelText)), "the no-access text");
                Assert.False(app.Shows(app.Find<Picker>()));
                // With no toolbar items the page offers no way to save.
                Assert.Empty(app.OnMainThread(() => page.ToolbarItems.ToList()));
            }
        }

        /// <summary>
        /// Question 1 maps to the switch "Question1Answer".
        /// </summary>
        private static Switch Answer(AppDriver app, int question) => app.Find<Switch>(s => s.AutomationId == $"Question{question}Answer");

        /// <summary>
        /// Field(app, 1, "Note") finds the entry "Question1Note".
        /// </summary>
        private static Entry Field(AppDriver app, int question, string field) => app.Find<Entry>(e => e.AutomationId == $"Question{question}{field}");

        /// <summary>
        /// The doctor's entries are the only entries without an AutomationId; in tree order the
        /// name comes first and the phone number second, which is how the tests index them.
        /// </summary>
        private static Entry[] DoctorsFields(AppDriver app) =>
            app.OnMainThread(() => app.CurrentPage.Descendants().OfType<Entry>().Where(e => e.AutomationId == null).ToArray());

        /// <summary>Taps save and confirms the question.</summary>
        private static void Save(AppDriver app)
        {
            // Single fails the test if the page shows no toolbar item or more than one; the save
            // only goes ahead once the confirm prompt is answered.
            app.Tap(app.OnMainThread(() => app.CurrentPage.ToolbarItems.Single()));
            app.Answer(AppResources.Common_Confirm_ButtonText);
        }

        /// <summary>The error dialog's message, once answered.</summary>
        private static string Refusal(AppDriver app)
        {
            var dialog = app.WaitForDialog();
            // Checking the title first means a success dialog fails the test instead of being read
            // as a refusal.
            Assert.Equal("Fejl", dialog.Title);
            app.Answer("Ok");
            return dialog.Message;
        }
    }
}
