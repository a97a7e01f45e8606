/*
 * Turns a one-shot System.Timers.Timer into a tick source that a subscriber can keep rearming.
 * Start arms the timer once. When it elapses, the handler stops it, raises Tick, and restarts only
 * if a subscriber set AutoStartTimer. IsRunning is shared state, and clearing it in Stop makes a
 * late Elapsed do nothing.
 */
using System;

namespace Shared.Timers.Timers
{
    public class PlatformTimer : Presentation.Forms.Timers.IPlatformTimer
    {
        private readonly System.Timers.Timer timer;

        public PlatformTimer()
        {
            // AutoReset false gives one Elapsed per Start, so repetition depends on the Tick args.
            timer = new System.Timers.Timer() { AutoReset = false };
            timer.Elapsed += Timer_Elapsed;
        }

        public event EventHandler<Presentation.Forms.Timers.TickEventArgs> Tick;

        #region IPlatformTimer implementation

        public TimeSpan Interval
        {
            get
            {
                // The cast truncates the interval, so 1500.7 ms reads back as 1500 ms.
                return new TimeSpan(days: 0, hours: 0, minutes: 0, seconds: 0, milliseconds: (int)timer.Interval);
            }
            set
            {
                timer.Interval = value.TotalMilliseconds;
            }
        }

        public bool IsRunning { get; private set; }

        public void Start()
        {
            // Calling Start while already running does not restart the countdown.
            if (!IsRunning)
            {
                IsRunning = true;
                timer.Start();
            }
        }

        public void Stop()
        {
            IsRunning = false;
            timer.Stop();
        }

        #endregion

        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if(IsRunning)
            {
                // Stopping first lets handlers call Start themselves, and the Start below is then
                // a no-op.
                Stop();

                var eventArgs = new Presentation.Forms.Timers.TickEventArgs();
                OnTick(eventArgs);
                if (eventArgs.AutoStartTimer)
                {
                    Start();
                }
            }
        }

        private void OnTick(Presentation.Forms.Timers.TickEventArgs eventArgs)
        {
            Tick?.Invoke(this, eventArgs);
        }
    }
}
