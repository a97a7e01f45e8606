/*
 * BeginLoad and EndLoad calls may nest. One counter, changed through Interlocked, decides which
 * call raises Loading and which raises Completed. IsLoadingCompleted becomes true at the end and
 * stays true until ResetIsLoadingCompleted clears it.
 */
using System;
using System.Threading;

namespace Presentation.Forms.Components
{
    /// <summary>
    /// Counts nested loads: Loading is raised when the first begins and Completed when the last
    /// ends.
    /// </summary>
    public class LoadingManager : ILoadingManager
    {
        private int loadCount;

        public event EventHandler Loading;
        public event EventHandler Completed;

        public bool IsLoadingCompleted { get; private set; }

        public void BeginLoad()
        {
            // Only the step from 0 to 1 raises Loading, so two nested BeginLoad calls raise it
            // once.
            if (Interlocked.Increment(ref loadCount) == 1)
            {
                Loading?.Invoke(this, EventArgs.Empty);
            }
        }

        public void EndLoad()
        {
            // Each EndLoad must pair with an earlier BeginLoad. Completed fires only when the
            // count comes back to exactly zero.
            if (Interlocked.Decrement(ref loadCount) == 0)
            {
                IsLoadingCompleted = true;
                Completed?.Invoke(this, EventArgs.Empty);
            }
        }

        public LoadingScope CreateLoadingScope()
        {
            return new LoadingScope(this);
        }

        public void ResetIsLoadingCompleted()
        {
            IsLoadingCompleted = false;
        }
    }
}
