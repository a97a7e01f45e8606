/*
 * Tests the journal and message view models against the Doubles fakes, with no running app.
 * Repository answers are set by method name before a view model is created, and the fakes'
 * recorded Calls are checked afterwards. Because the fakes return completed tasks, reading .Result
 * does not block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidHost;
using Core.DomainModels;
using Infrastructure.DataAccess.Models;
using Presentation.Forms.ViewModels;
using Xunit;

namespace BookTand.Tests.ViewModels
{
    /// <summary>
    /// Doubles replaces XLabs' global Resolver, so every class in the "Resolver" collection runs
    /// one at a time instead of in parallel.
    /// </summary>
    [Collection("Resolver")]
    public class JournalAndMessagesTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets fresh fakes and a newly
        /// set Resolver.
        /// </summary>
        private readonly Doubles doubles = new Doubles();

        [Fact]
        public void JournalEntriesAreGroupedByYearNewestFirst()
        {
            // The answer is keyed by the repository method's name, since Fake dispatches on method
            // name alone.
            doubles.Answer<IList<JournalEntry>>("GetJournalEntriesAsync", args => new List<JournalEntry>
            {
                new JournalEntry { Text = "a", Created = new DateTime(2023, 5, 1) },
                new JournalEntry { Text = "b", Created = new DateTime(2024, 1, 2) },
                new JournalEntry { Text = "c", Created = new DateTime(2024, 9, 3) }
            });

            // The person's Id is passed to the repository, as the first argument of its one call.
            var groups = new PatientJournalViewModel(new PersonViewModel { Id = "7" }).GroupedEntries.Result;

            Assert.Equal("7", doubles.Repository.Calls.Single().Args[0]);
            Assert.Equal(new[] { "2024", "2023" }, groups.Select(group => group.Name));
            // Within 2024 the September entry comes before the January one, so entries are ordered
            // newest first inside a group as well.
            Assert.Equal(new[] { "c", "b" }, groups[0].Select(entry => entry.Text));
        }

        [Fact]
        public void ReadingAnUnreadMessageMarksItReadAtTheBackendOnce()
        {
            doubles.Answer<IList<Message>>("GetMessagesAsync", args => new List<Message>
            {
                new Message { Id = 1, Read = true },
                new Message { Id = 2, Read = false }
            });
            var messages = new MessagesViewModel(new PersonViewModel { Id = "7" }).Messages.Result;
            // NotRead is the inverse of Read: message 1 came read and message 2 unread.
            Assert.Equal(new[] { false, true }, messages.Select(message => message.NotRead));

            // Setting Read on a message that is already read sends nothing, and setting it twice
            // on an unread message sends one call.
            messages[0].Read = true;
            messages[1].Read = true;
            messages[1].Read = true;

            Assert.False(messages[1].NotRead);
            // Only message 2 was marked read at the backend, and only once.
            Assert.Equal(new object[] { 2 }, doubles.Repository.Calls.Where(call => call.Name == "MarkMessageReadAsync").Select(call => call.Args[0]));
        }

        [Fact]
        public async Task AnAttachmentIsKeptAsATempFileAndOpened()
        {
            var path = Path.Combine(Path.GetTempPath(), "brev.pdf");
            doubles.Answer("GetMessageAttachmentAsync", args => new Attachment("brev.pdf", new MemoryStream(new byte[] { 1 })));
            // The file service double hands back a fixed temp path, so the opened URI can be
            // checked.
            doubles.Files.Answers["CreateTempFile"] = args => path;

            await new MessageViewModel(new Message { Id = 3, AttachmentName = "brev.pdf" }).GetAttachment();

            // The message Id is what the attachment is fetched by.
            Assert.Equal(3, doubles.Repository.Calls.Single().Args[0]);
            // The attachment's name is what the temp file is created from.
            Assert.Equal("brev.pdf", doubles.Files.Calls.Single().Args[0]);
            // Host.OpenedUris records what the app opened, so opening the temp file shows as its
            // URI.
            Assert.Contains(new Uri(path), Host.OpenedUris);
        }
    }
}
