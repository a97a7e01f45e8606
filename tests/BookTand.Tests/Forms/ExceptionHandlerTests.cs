/*
 * Tests ExceptionHandler with a log and a dialog service that only record what they receive, so
 * each test can count the logged exceptions and the messages shown. The wrap methods swallow the
 * exception, log it once and return the default value. They show a dialog only when
 * DiagnosticsSettings.ShowExceptionErrorMessage is on, and the message depends on the exception
 * type. The catch-all wraps only log, and the handler for terminating exceptions both logs and
 * shows a message.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Presentation.Forms.Configuration;
using Presentation.Forms.DependencyServices;
using Presentation.Forms.Resources;
using Xunit;

namespace BookTand.Tests
{
    public class ExceptionHandlerTests
    {
        private readonly RecordingLog log = new RecordingLog();
        private readonly RecordingDialogs dialogs = new RecordingDialogs();

        /// <summary>
        /// Each call builds a new handler around the same recording fields; because xUnit creates a
        /// fresh instance per test, the records start empty.
        /// </summary>
        private ExceptionHandler CreateHandler(bool showErrors) =>
            new ExceptionHandler(log, dialogs, new DiagnosticsSettings { ShowExceptionErrorMessage = showErrors });

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task HandledFailureIsLoggedAndShownOnlyWhenDiagnosticsSaySo(bool showErrors)
        {
            // The failing delegate's int result is replaced by default(int), which is 0.
            var result = await CreateHandler(showErrors).WrapWithExceptionHandlingAsync<int>(() => throw new InvalidOperationException());

            Assert.Equal(0, result);
            Assert.IsType<InvalidOperationException>(Assert.Single(log.Exceptions));
            // An InvalidOperationException gets the general default message, unlike the
            // HttpRequestException in the next test.
            Assert.Equal(showErrors ? new[] { AppResources.ExceptionHandler_ErrorDialog_DefaultErrorMessage } : new string[0], dialogs.Messages);
        }

        [Fact]
        public async Task CommunicationFailureGetsItsOwnMessage()
        {
            // Task.FromException returns a faulted task instead of throwing, so the failure
            // appears only when the task is awaited, and the handler still maps it to the HTTP
            // communication message.
            await CreateHandler(true).WrapWithExceptionHandlingAsync(() => Task.FromException(new HttpRequestException()));

            Assert.Equal(new[] { AppResources.ExceptionHandler_ErrorDialog_HttpCommunicationErrorMessage }, dialogs.Messages);
        }

        [Fact]
        public async Task CatchAllOnlyLogs()
        {
            var handler = CreateHandler(true);

            // Even with ShowExceptionErrorMessage on, neither catch-all form shows a dialog; the
            // synchronous and asynchronous forms each log one exception.
            handler.WrapWithCatchAll(() => throw new InvalidOperationException());
            await handler.WrapWithCatchAllAsync(() => throw new InvalidOperationException());

            Assert.Equal(2, log.Exceptions.Count);
            Assert.Empty(dialogs.Messages);
        }

        [Fact]
        public void TerminatingExceptionIsLoggedAndShown()
        {
            var exception = new InvalidOperationException();

            CreateHandler(true).HandleGlobalTerminatingException(exception);

            // Assert.Same checks that the handler logs the very exception passed in and not a
            // wrapper around it.
            Assert.Same(exception, Assert.Single(log.Exceptions));
            Assert.Single(dialogs.Messages);
        }

        private class RecordingLog : ILoggingHandler
        {
            public List<Exception> Exceptions { get; } = new List<Exception>();
            /// <summary>
            /// Only LogException records anything, and it ignores the optional arguments, so every
            /// logged exception is counted whatever label or server flag is passed.
            /// </summary>
            public void LogException(Exception exception, bool allowLogToServerIfConfigured = true, string label = null) => Exceptions.Add(exception);
            public void LogInformation(string message) { }
            public void LogWarning(string message) { }
        }

        private class RecordingDialogs : IDialogService
        {
            public List<string> Messages { get; } = new List<string>();

            public Task ShowMessageAsync(string message, string title = null, string positiveText = null)
            {
                Messages.Add(message);
                return Task.CompletedTask;
            }

            /// <summary>
            /// Prompts and action sheets throw, so any test in which the handler calls them fails.
            /// </summary>
            public Task<bool> ShowPromptAsync(string message, string title = null, string positiveText = null, string negativeText = null) => throw new NotSupportedException();
            public Task<string> ShowActionSheetAsync(string title, string cancel, string destruction, params string[] buttons) => throw new NotSupportedException();
        }
    }
}
