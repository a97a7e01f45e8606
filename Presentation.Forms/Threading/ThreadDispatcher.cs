/*
 * Captures the SynchronizationContext of the thread that constructs it, so later code on any
 * thread can send work back to that thread. Construction fails when the creating thread has no
 * context.
 */
using System;
using System.Threading;

namespace Presentation.Forms.Threading
{
    public class ThreadDispatcher : IThreadDispatcher
    {
        public ThreadDispatcher()
        {
            this.ThreadContext = EnsureValidSynchronizationContext();
        }

        SynchronizationContext ThreadContext { get; }

        public void InvokeOnUIThread(Action action)
        {
            // If the caller is already on the captured context, the action runs at once. Otherwise
            // Post queues it and returns before it runs, so any exception it throws surfaces on
            // the UI thread, not in the caller.
            if (this.ThreadContext == SynchronizationContext.Current)
            {
                action.Invoke();
            }
            else
            {
                ThreadContext.Post(ignored => action.Invoke(), null);
            }
        }

        static SynchronizationContext EnsureValidSynchronizationContext()
        {
            if (SynchronizationContext.Current == null)
            {
                throw new InvalidOperationException("Component must be created on UI Thread.");
            }

            return SynchronizationContext.Current;
        }
    }
}
