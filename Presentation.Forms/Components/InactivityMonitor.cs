using System;
using Presentation.Forms.DependencyServices;
using Presentation.Forms.Timers;
using Shared.Extensions;

namespace Presentation.Forms.Components
{
    /// <summary>
    /// Calls the inactivity handler when the maximum time passes without a touch, or when the app
    /// comes back after being away at least that long. The timer measures the time in the
    /// foreground and every touch restarts it.
    /// </summary>
    public class InactivityMonitor : IInactivityMonitor, IActivityHandler
    {
        private IInactivityHandler inactivityHandler;
        private DateTime? deactivatedAt;

        /// <param name="touchesAreReported">
        /// True where the platform reports every touch through AppTouched, as the Android
        /// MainActivity does. Only then does the timer run, since without touches an idle app
        /// cannot be told from a busy one; the time away is checked either way.
        /// </param>
        public InactivityMonitor(IExceptionHandler exceptionHandler, IPlatformTimer platformTimer, TimeSpan maximumInactivity, bool touchesAreReported)
        {
            exceptionHandler.ThrowIfParameterIsNull(nameof(exceptionHandler));
            ExceptionHandler = exceptionHandler;

            platformTimer.ThrowIfParameterIsNull(nameof(platformTimer));
            PlatformTimer = platformTimer;

            MaximumInactivity = maximumInactivity;
            TouchesAreReported = touchesAreReported;

            PlatformTimer.Interval = maximumInactivity;
            PlatformTimer.Tick += PlatformTimer_Tick;
        }

        private IExceptionHandler ExceptionHandler { get; }

        private IPlatformTimer PlatformTimer { get; }

        private TimeSpan MaximumInactivity { get; }

        private bool TouchesAreReported { get; }

        public bool IsInitialized => inactivityHandler != null;

        public void Initialize(IInactivityHandler inactivityHandler)
        {
            this.inactivityHandler = inactivityHandler;
            deactivatedAt = null;
            RestartTimer();
        }

        /// <summary>
        /// Stops watching until the next Initialize.
        /// </summary>
        public void Close()
        {
            inactivityHandler = null;
            PlatformTimer.Stop();
        }

        public void Dispose()
        {
            Close();
            PlatformTimer.Tick -= PlatformTimer_Tick;
        }

        public void AppTouched()
        {
            RestartTimer();
        }

        public void AppIsDeactivated()
        {
            deactivatedAt = DateTime.UtcNow;
            PlatformTimer.Stop();
        }

        public void AppIsReactivated()
        {
            RestartTimer();
        }

        /// <summary>
        /// Checks the time away as LogoutIfInactive does, and returns whether the handler was
        /// called.
        /// </summary>
        public bool PageIsAppearing()
        {
            return HandleIfAwayTooLong();
        }

        public void LogoutIfInactive()
        {
            HandleIfAwayTooLong();
        }

        private bool HandleIfAwayTooLong()
        {
            var awaySince = deactivatedAt;
            deactivatedAt = null;
            if (awaySince == null || DateTime.UtcNow - awaySince.Value < MaximumInactivity)
            {
                return false;
            }

            return HandleInactivity();
        }

        private bool HandleInactivity()
        {
            var handler = inactivityHandler;
            if (handler == null)
            {
                return false;
            }

            ExceptionHandler.WrapWithCatchAll(handler.HandleInactivity);
            return true;
        }

        private void RestartTimer()
        {
            if (TouchesAreReported && IsInitialized)
            {
                PlatformTimer.Stop();
                PlatformTimer.Start();
            }
        }

        /// <summary>
        /// A tick means the maximum time passed since the timer was last started. The timer stays
        /// stopped until the next touch or login.
        /// </summary>
        private void PlatformTimer_Tick(object sender, TickEventArgs e)
        {
            e.AutoStartTimer = false;
            HandleInactivity();
        }
    }
}
