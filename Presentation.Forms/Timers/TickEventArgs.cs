/*
 * Event data for a timer tick; a handler sets AutoStartTimer to false to stop the default restart.
 */
using System;

namespace Presentation.Forms.Timers
{
    public class TickEventArgs : EventArgs
    {
        public TickEventArgs()
        {
            AutoStartTimer = true;
        }

        public bool AutoStartTimer { get; set; }
    }
}
