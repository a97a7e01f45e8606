/*
 * Checks the journal end to end for the logged-in user. It walks the person list, opens the second
 * person's journal grouped by year and opens one entry. It then checks that only that entry's
 * envelope turns open on returning. Envelope icons are read with MessagesTests.Envelopes, which
 * flattens the groups.
 */
using System.Linq;
using BookTand.Tests.Harness;
using Presentation.Forms.Resources;
using Presentation.Forms.ViewModels;
using Presentation.Forms.Views;
using Xamarin.Forms;
using Xunit;

namespace BookTand.Tests.Jobs
{
    public class JournalTests
    {
        [Fact]
        public void TheJournalListsEntriesByYearAndAnOpenedEntryShowsItsTextAndIsRead()
        {
            using (var app = AppDriver.Start())
            {
                app.LogInAsNewUser("Sydby Kommune", "0505821234", "Sydby2024", "SY7315");
                app.OpenFromMenu<JournalPage>(AppResources.JournalPage_Journal_PageTitle);
                var persons = app.Find<ListView>("patientListView");
                app.WaitUntil(() => app.Rows(persons).Count > 0, "the persons");
                // Oliver's journal is not shared with his mother.
                Assert.Equal(new[] { "Mette Hansen", "Emma Hansen" }, app.Rows(persons).Cast<PersonViewModel>().Select(p => p.Name));

                // Row 1 is the second listed person, whose journal holds the entries checked
                // below.
                app.TapRow(persons, app.Rows(persons)[1]);
                app.WaitForPage<JournalListPage>();
                var journal = app.Find<ListView>("journalListView");
                app.WaitUntil(() => app.Rows(journal).Count > 0, "the journal");
                // Groups are read from ItemsSource because Rows yields the entries themselves; the
                // expected shape is two entries in 2024 and one in 2023, newest year first.
                var groups = app.OnMainThread(() => journal.ItemsSource.Cast<GroupedJournalEntryViewModel>().ToList());
                Assert.Equal(new[] { "2024", "2023" }, groups.Select(g => g.Name));
                Assert.Equal(new[] { 2, 1 }, groups.Select(g => g.Count));
                var entries = app.Rows(journal).Cast<JournalEntryViewModel>().ToList();
                Assert.Equal(new[] { "Peter Lund (Tandlæge)", "Anja Møller (Tandplejer)", "Peter Lund (Tandlæge)" }, entries.Select(e => e.StaffNameAndPosition));
                // Every entry starts unread, shown as a closed envelope.
                Assert.Equal(new[] { "closedenvelope.png", "closedenvelope.png", "closedenvelope.png" }, MessagesTests.Envelopes(app, journal));

                // entries[0] is the first row of the 2024 group, the newest year.
                app.TapRow(journal, entries[0]);
                app.WaitForPage<JournalEntryDetailsPage>();
                Assert.True(app.Shows(app.Find<Label>(l => l.Text != null && l.Text.Contains("Kontrol. Begyndende hul i 6-års tand, følges."))));
                Assert.True(app.Shows(app.Find<Label>(l => l.Text == "Peter Lund")));

                // Navigation touches the UI, so the pop runs on the main thread.
                app.OnMainThread(() => app.CurrentPage.Navigation.PopAsync());
                app.WaitForPage<JournalListPage>();
                // Only the opened entry changes to the open envelope, so opening the details is
                // what marks an entry read.
                Assert.Equal(new[] { "openenvelope.png", "closedenvelope.png", "closedenvelope.png" }, MessagesTests.Envelopes(app, journal));
            }
        }
    }
}
