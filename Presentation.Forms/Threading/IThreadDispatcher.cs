/*
 * Contract for running an action on the UI thread.
 */
using System;

namespace Presentation.Forms.Threading
{
	public interface IThreadDispatcher
	{
		void InvokeOnUIThread(Action action);
	}
}
