/*
 * Tests InactivityMonitor with a TestTimer that the test ticks by hand and a handler that counts
 * its calls. Two paths lead to the handler: the timer ticking after a period without touches, and
 * a resume check that compares time spent deactivated with the maximum. Initialize starts watching
 * and Close stops it, and touches restart the timer only between the two. When touch reporting is
 * off the timer is never started, so only time away counts.
 */
using System;
using System.Threading;
using Presentation.Forms.Components;
using Presentation.Forms.Configuration;
using Presentation.Forms.DependencyServices;
using Presentation.Forms.Timers;
using Xunit;

namespace BookTand.Tests
{
    public class InactivityMonitorTests
    {
        private readonly TestTimer timer = new TestTimer();
        private readonly CountingHandler handler = new CountingHandler();

        /// <summary>
        /// The monitor gets a real ExceptionHandler with default diagnostics settings and a dialog
        /// service that throws when used.
        /// </summary>
        private InactivityMonitor CreateMonitor(TimeSpan maximum, bool touchesAreReported = true) =>
            new InactivityMonitor(new ExceptionHandler(new LoggingHandler(new DiagnosticsSettings()), new NoDialogs(), new DiagnosticsSettings()), timer, maximum, touchesAreReported);

        [Fact]
        public void TimeWithoutTouchCallsTheHandlerOnce()
        {
            var monitor = CreateMonitor(TimeSpan.FromMinutes(5));
            monitor.Initialize(handler);

            // Initialize sets the timer interval to the maximum and starts the timer.
            Assert.Equal(TimeSpan.FromMinutes(5), timer.Interval);
            Assert.True(timer.IsRunning);
            // Elapse returning false means the tick left AutoStartTimer false, so the timer stays
            // stopped after the handler is called once.
            Assert.False(timer.Elapse());
            Assert.Equal(1, handler.Calls);
        }

        [Fact]
        public void TouchRestartsTheTimeOnlyWhileInitialized()
        {
            var monitor = CreateMonitor(TimeSpan.FromMinutes(5));
            // A touch before Initialize starts nothing.
            monitor.AppTouched();
            Assert.Equal(0, timer.Starts);

            monitor.Initialize(handler);
            monitor.AppTouched();
            // Two starts in total: one from Initialize and one from the touch that restarts the
            // countdown.
            Assert.Equal(2, timer.Starts);

            monitor.Close();
            monitor.AppTouched();
            // After Close, a touch no longer starts the stopped timer.
            Assert.False(timer.IsRunning);
        }

        [Fact]
        public void AfterLogoutTheNextLoginIsWatchedAgain()
        {
            var monitor = CreateMonitor(TimeSpan.FromMinutes(5));
            monitor.Initialize(handler);
            monitor.Close();

            Assert.False(monitor.IsInitialized);
            // A tick after Close calls nothing; after a second Initialize, the next tick calls the
            // handler once.
            timer.Elapse();
            Assert.Equal(0, handler.Calls);

            monitor.Initialize(handler);
            timer.Elapse();
            Assert.Equal(1, handler.Calls);
        }

        [Fact]
        public void WithoutTouchReportsOnlyTheTimeAwayCounts()
        {
            CreateMonitor(TimeSpan.FromMinutes(5), false).Initialize(handler);

            // With touches not reported, Initialize does not start the timer at all.
            Assert.Equal(0, timer.Starts);
        }

        /// <summary>
        /// With a maximum of 50 ms, the 100 ms sleep exceeds it and the handler runs once, even
        /// though LogoutIfInactive is called twice; with a maximum of one hour it never runs.
        /// </summary>
        [Theory]
        [InlineData(50, 1)]
        [InlineData(3600000, 0)]
        public void ResumeAfterBeingAwayTheMaximumTimeCallsTheHandler(int maximumMilliseconds, int expectedCalls)
        {
            var monitor = CreateMonitor(TimeSpan.FromMilliseconds(maximumMilliseconds));
            monitor.Initialize(handler);

            monitor.AppIsDeactivated();
            // Deactivation stops the timer, so time away is measured by wall clock between
            // deactivation and reactivation, as the sleep below shows.
            Assert.False(timer.IsRunning);
            Thread.Sleep(100);
            monitor.AppIsReactivated();
            monitor.LogoutIfInactive();
            // The repeated check shows that the time away is acted on only once, so a second check
            // cannot call the handler again.
            monitor.LogoutIfInactive();

            Assert.Equal(expectedCalls, handler.Calls);
        }

        private class CountingHandler : IInactivityHandler
        {
            public int Calls { get; private set; }
            public void HandleInactivity() => Calls++;
        }

        /// <summary>
        /// A timer the test ticks; Elapse returns whether the timer would start again.
        /// </summary>
        private class TestTimer : IPlatformTimer
        {
            public event EventHandler<TickEventArgs> Tick;
            public TimeSpan Interval { get; set; }
            public bool IsRunning { get; private set; }
            public int Starts { get; private set; }

            public void Start()
            {
                IsRunning = true;
                Starts++;
            }

            public void Stop() => IsRunning = false;

            /// <summary>
            /// Stops the timer before raising Tick, like a one-shot timer, and reports whether a
            /// subscriber set AutoStartTimer; nothing here restarts it.
            /// </summary>
            public bool Elapse()
            {
                var args = new TickEventArgs();
                Stop();
                Tick?.Invoke(this, args);
                return args.AutoStartTimer;
            }
        }

        private class NoDialogs : IDialogService
        {
            public System.Threading.Tasks.Task ShowMessageAsync(string message, string title = null, string positiveText = null) => throw new NotSupportedException();
            public System.Threading.Tasks.Task<bool> ShowPromptAsync(string message, string title = null, string positiveText = null, string negativeText = null) => throw new NotSupportedException();
            public System.Threading.Tasks.Task<string> ShowActionSheetAsync(string title, string cancel, string destruction, params string[] buttons) => throw new NotSupportedException();
        }
    }
}
