// Stand-in for Android's main looper: one thread that runs the posted work in order, delayed work when
// it falls due, with a SynchronizationContext so that awaits come back to it.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace AndroidHost
{
    public sealed class Looper
    {
        private readonly object gate = new object();
        private readonly List<(DateTime When, Action Action)> queue = new List<(DateTime, Action)>();
        private readonly Thread thread;
        private bool running;
        private bool quit;

        /// <summary>Async void methods started on this thread and not yet finished.</summary>
        private int operations;

        internal Looper(string name)
        {
            SynchronizationContext = new LooperSynchronizationContext(this);
            thread = new Thread(Loop) { IsBackground = true, Name = name };
            thread.Start();
        }

        internal SynchronizationContext SynchronizationContext { get; }

        public bool IsCurrentThread => Thread.CurrentThread == thread;

        /// <summary>Raised on the looper's thread with the exception a work item let out.</summary>
        internal event Action<Exception> UnhandledException;

        /// <summary>When true, pending async work waits for the user (an open dialog), so it does not keep the looper busy.</summary>
        internal Func<bool> WaitingForUser { get; set; } = () => false;

        public void Post(Action action) => PostDelayed(action, TimeSpan.Zero);

        public void PostDelayed(Action action, TimeSpan delay)
        {
            var when = DateTime.UtcNow + delay;
            lock (gate)
            {
                var index = queue.FindIndex(m => m.When > when);
                queue.Insert(index < 0 ? queue.Count : index, (when, action));
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs the action on the looper's thread and waits for it; its exception comes back to the caller.</summary>
        public void Send(Action action)
        {
            if (IsCurrentThread)
            {
                action();
                return;
            }

            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }

            error?.Throw();
        }

        public T Invoke<T>(Func<T> function)
        {
            var result = default(T);
            Send(() => result = function());
            return result;
        }

        /// <summary>
        /// Waits until nothing runs, nothing queued is due and no async void method is pending (unless the
        /// app waits for the user). False when that did not happen within the timeout.
        /// </summary>
        public bool WaitIdle(TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            lock (gate)
            {
                while (running || (queue.Count > 0 && queue[0].When <= DateTime.UtcNow) || (operations > 0 && !WaitingForUser()))
                {
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                    {
                        return false;
                    }

                    Monitor.Wait(gate, left < TimeSpan.FromMilliseconds(20) ? left : TimeSpan.FromMilliseconds(20));
                }

                return true;
            }
        }

        /// <summary>Ends the loop; work still queued is dropped, as when the app's process ends.</summary>
        internal void Quit()
        {
            lock (gate)
            {
                quit = true;
                queue.Clear();
                Monitor.PulseAll(gate);
            }
        }

        private void OperationStarted()
        {
            lock (gate)
            {
                operations++;
            }
        }

        private void OperationCompleted()
        {
            lock (gate)
            {
                operations--;
                Monitor.PulseAll(gate);
            }
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(SynchronizationContext);
            while (true)
            {
                Action action;
                lock (gate)
                {
                    running = false;
                    Monitor.PulseAll(gate);
                    while (!quit && (queue.Count == 0 || queue[0].When > DateTime.UtcNow))
                    {
                        if (queue.Count == 0)
                        {
                            Monitor.Wait(gate);
                        }
                        else
                        {
                            var wait = queue[0].When - DateTime.UtcNow;
                            Monitor.Wait(gate, wait > TimeSpan.Zero ? wait : TimeSpan.Zero);
                        }
                    }

                    if (quit)
                    {
                        return;
                    }

                    action = queue[0].Action;
                    queue.RemoveAt(0);
                    running = true;
                }

                try
                {
                    action();
                }
                catch (Exception e)
                {
                    UnhandledException?.Invoke(e);
                }
            }
        }

        private sealed class LooperSynchronizationContext : SynchronizationContext
        {
            private readonly Looper looper;

            internal LooperSynchronizationContext(Looper looper)
            {
                this.looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => looper.Send(() => d(state));

            public override void OperationStarted() => looper.OperationStarted();

            public override void OperationCompleted() => looper.OperationCompleted();

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
