/*
 * Checks messages through the running app: listing a person's messages, opening one, and opening
 * its attachment on a newer or older backend. It also checks access being denied. OpenMessagesOf
 * walks from the menu through the person list to a loaded message list. Envelopes reads which
 * envelope icon each row shows, and the journal tests reuse it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AndroidHost;
using BookTand.Tests.Harness;
using Presentation.Forms.Resources;
using Presentation.Forms.ViewModels;
using Presentation.Forms.Views;
using Xamarin.Forms;
using Xunit;

namespace BookTand.Tests.Jobs
{
    public class MessagesTests
    {
        [Fact]
        public void AMessageOpensMarkedReadAtTheBackendAndItsAttachmentOpensOnA28Backend()
        {
            using (var app = AppDriver.Start())
            {
                app.LogInAsNewUser("Sydby Kommune", "0505821234", "Sydby2024", "SY7315");
                // OpenMessagesOf returns only after the message list has rows.
                var messages = OpenMessagesOf(app, "Emma Hansen");
                var rows = app.Rows(messages).Cast<MessageViewModel>().ToList();
                Assert.Equal(new[] { "Indkaldelse til undersøgelse", "Husk fluorskylning" }, rows.Select(m => m.Subject));
                Assert.Equal("1. september 2024 kl. 09.00", rows[0].DateString);
                // The unread first message shows a closed envelope, while the already read second
                // one shows an open envelope.
                Assert.Equal(new[] { "closedenvelope.png", "openenvelope.png" }, Envelopes(app, messages));

                app.TapRow(messages, rows[0]);
                app.WaitForPage<MessageDetailsPage>();
                Assert.True(app.Shows(app.Find<Label>(l => l.Text == "Emma er indkaldt til undersøgelse. Se vedhæftede brev.")));
                // Counting the opened URIs before the tap lets the check below look only at what
                // the tap opened.
                var opened = Host.OpenedUris.Count;
                // The attachment icon is found as the image that has a gesture recognizer.
                app.Tap(app.Find<Image>(i => i.GestureRecognizers.Count > 0));
                // Assert.Single fails unless the tap opened exactly one URI.
                var attachment = Assert.Single(Host.OpenedUris.Skip(opened));
                // Reading the file proves the attachment was fetched and written locally, not just
                // that a URI was opened.
                Assert.StartsWith("Kære Mette Hansen", File.ReadAllText(attachment.LocalPath));

                // Opened again, the list comes afresh from the backend, which keeps the message read.
                messages = OpenMessagesOf(app, "Emma Hansen");
                // Both envelopes are open in a list built anew, so the read mark came from the
                // backend.
                Assert.Equal(new[] { "openenvelope.png", "openenvelope.png" }, Envelopes(app, messages));
                // No dialog was shown at any point in the flow.
                Assert.Empty(Host.Dialogs);
            }
        }

        [Fact]
        public void BelowA28BackendAnAttachmentIsNotFetchedAndADialogSaysSo()
        {
            using (var app = AppDriver.Start())
            {
                // A login at another municipality, whose backend is below 2.8 according to the
                // test name.
                app.LogInAsNewUser("Nordby Kommune", "1203901234", "Nordby2024", "NB4821");
                var messages = OpenMessagesOf(app, "Anne Nielsen");
                app.TapRow(messages, app.Rows(messages)[0]);
                app.WaitForPage<MessageDetailsPage>();
                var opened = Host.OpenedUris.Count;
                app.Tap(app.Find<Image>(i => i.GestureRecognizers.Count > 0));

                var dialog = app.WaitForDialog();
                Assert.Equal(AppResources.MessageDetailsPage_Attachments_DialogTitle, dialog.Title);
                Assert.Equal(AppResources.MessageDetailsPage_Attachments_DialogMessage, dialog.Message);
                // The count is unchanged, so nothing was opened.
                Assert.Equal(opened, Host.OpenedUris.Count);
            }
        }

        [Fact]
        public void WithoutTheJournalRightMessagesAndJournalShowTheAccessMessage()
        {
            using (var app = AppDriver.Start())
            {
                // A login lacking the journal right; this same user sees the no-access text on the
                // health page.
                app.LogInAsNewUser("Sydby Kommune", "1709891234", "Sydby2024", "SY9902");
                app.OpenFromMenu<MessagesPage>(AppResources.MessagesPage_Messages_PageTitle);
                // The access label is shown, and the person list stays hidden on both pages.
                Assert.True(app.Shows(app.Find<Label>("AccessLevelErrorMessage")));
                Assert.False(app.Shows(app.Find<ListView>("patientListView")));

                app.OpenFromMenu<JournalPage>(AppResources.JournalPage_Journal_PageTitle);
                Assert.True(app.Shows(app.Find<Label>("AccessLevelErrorMessage")));
                Assert.False(app.Shows(app.Find<ListView>("patientListView")));
            }
        }

        private static ListView OpenMessagesOf(AppDriver app, string person)
        {
            app.OpenFromMenu<MessagesPage>(AppResources.MessagesPage_Messages_PageTitle);
            var persons = app.Find<ListView>("patientListView");
            app.WaitUntil(() => app.Rows(persons).Count > 0, "the persons");
            // Single fails if the named person is missing or listed twice.
            app.TapRow(persons, app.Rows(persons).Cast<PersonViewModel>().Single(p => p.Name == person));
            app.WaitForPage<MessagesListPage>();
            var messages = app.Find<ListView>("messagesListView");
            // A person with no messages would never pass this wait.
            app.WaitUntil(() => app.Rows(messages).Count > 0, "the messages");
            return messages;
        }

        /// <summary>The envelope each row shows, groups flattened: closed while unread.</summary>
        internal static IList<string> Envelopes(AppDriver app, ListView list) => app.OnMainThread(() =>
        {
            // TemplatedItems holds the cells the list built from its template, which is where the
            // row images live.
            var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            // In a grouped list TemplatedItems holds one entry per group, and GetGroup(g) gives
            // that group's cells in order. Groups of 2 and 1 entries therefore give three file
            // names. Each cell must have exactly one image whose file ends in "envelope.png", or
            // Single fails.
            return (list.IsGroupingEnabled ? Enumerable.Range(0, rows.Count).SelectMany(g => rows.GetGroup(g)) : rows).Cast<ViewCell>()
                .Select(cell => cell.View.Descendants().OfType<Image>().Select(i => ((FileImageSource)i.Source).File).Single(f => f.EndsWith("envelope.png")))
                .ToList();
        });
    }
}
