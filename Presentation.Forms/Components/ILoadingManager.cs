/*
 * Contract for marking loading through BeginLoad and EndLoad, with Loading and Completed events, a
 * resettable completion flag and a LoadingScope factory.
 */
using System;

namespace Presentation.Forms.Components
{
	public interface ILoadingManager
	{
		event EventHandler Loading;
		event EventHandler Completed;

		bool IsLoadingCompleted { get; }

		void BeginLoad();
		void EndLoad();
		LoadingScope CreateLoadingScope();
		void ResetIsLoadingCompleted();
	}
}
