/*
 * Checks startup: the first page is the login page, with its municipality picker filled from the
 * settings service, and an exception thrown on the main looper after start reaches the global
 * handler. The handler is expected to show its error dialog and write the exception to standard
 * error.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using AndroidHost;
using BookTand.Tests.Harness;
using Presentation.Forms.Resources;
using Presentation.Forms.Views;
using Xamarin.Forms;
using Xunit;

namespace BookTand.Tests.Jobs
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheLoginPageWithTheMunicipalitiesOfTheSettingsService()
        {
            using (var app = AppDriver.Start())
            {
                app.WaitForPage<LoginPage>();
                var picker = app.Find<Picker>();
                app.WaitUntil(() => picker.Items.Count > 0, "the municipalities");

                // The expected names come from seed.json in the test output directory.
                var seed = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
                var expected = seed.RootElement.GetProperty("Municipalities").EnumerateArray().Select(m => m.GetProperty("Name").GetString()).OrderBy(n => n);
                // Both sides are sorted, so the picker may list the municipalities in any order.
                Assert.Equal(expected, app.OnMainThread(() => picker.Items.OrderBy(n => n).ToList()));
                Assert.Empty(app.ShownDialogs);
            }
        }

        [Fact]
        public void AnUnhandledExceptionAfterStartIsLoggedAndShownByTheGlobalHandler()
        {
            // Standard error is restored in the finally block so later tests write to the real
            // stream.
            var standardError = Console.Error;
            var log = new StringWriter();
            using (var app = AppDriver.Start())
            {
                // Redirected only after Start, so startup output is not captured; Synchronized
                // guards writes that may come from another thread.
                Console.SetError(TextWriter.Synchronized(log));
                try
                {
                    // Throwing from a posted callback means no caller catches it, so only the
                    // global handler can.
                    Host.MainLooper.Post(() => throw new InvalidOperationException("Raised after start"));

                    var dialog = app.WaitForDialog();
                    Assert.Equal(AppResources.ExceptionHandler_ErrorDialog_Title, dialog.Title);
                    Assert.Equal(AppResources.ExceptionHandler_ErrorDialog_DefaultErrorMessage, dialog.Message);
                    Assert.Contains("Raised after start", log.ToString());
                }
                finally
                {
                    Console.SetError(standardError);
                }
            }
        }
    }
}
