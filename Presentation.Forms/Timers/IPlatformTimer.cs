/*
 * Platform timer contract with a settable Interval, start and stop control, and a Tick event.
 */
using System;

namespace Presentation.Forms.Timers
{
	public interface IPlatformTimer
	{
		event EventHandler<TickEventArgs> Tick;
		TimeSpan Interval { get; set; }
		bool IsRunning { get; }
		void Start();
		void Stop();
	}
}
