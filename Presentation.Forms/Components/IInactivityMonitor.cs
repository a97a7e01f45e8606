/*
 * Disposable contract that is initialized with an IInactivityHandler, reports IsInitialized and
 * can be closed.
 */
using System;

namespace Presentation.Forms.Components
{
	public interface IInactivityMonitor : IDisposable
	{
		bool IsInitialized { get; }
		void Initialize(IInactivityHandler inactivityHandler);
		void Close();
	}
}
