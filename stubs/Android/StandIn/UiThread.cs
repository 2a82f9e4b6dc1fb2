// Stand-in for the phone's main (UI) thread: one thread that runs posted work in order, with a
// SynchronizationContext so awaits in the app come back to it, as they do on Android.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.StandIn
{
    public static class UiThread
    {
        static BlockingCollection<Action> queue;
        static Thread thread;

        /// <summary>
        /// Raised on the UI thread after each piece of work, so the screen can follow the pages.
        /// </summary>
        public static event Action WorkDone;

        /// <summary>
        /// Raised with every exception that escapes the app's code on the UI thread.
        /// </summary>
        public static event Action<Exception> Crashed;

        public static bool IsCurrent => Thread.CurrentThread == thread;

        public static void Start()
        {
            if (thread != null)
                return;
            queue = new BlockingCollection<Action>();
            var started = new ManualResetEventSlim();
            thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext());
                started.Set();
                foreach (var work in queue.GetConsumingEnumerable())
                {
                    Run(work);
                    if (queue.Count == 0)
                        Run(() => WorkDone?.Invoke());
                }
            })
            { IsBackground = true, Name = "main" };
            thread.Start();
            started.Wait();
        }

        static void Run(Action work)
        {
            try
            {
                work();
            }
            catch (Exception e)
            {
                Crashed?.Invoke(e);
            }
        }

        public static void Post(Action work)
        {
            Start();
            queue.Add(work);
        }

        /// <summary>
        /// Runs the work on the UI thread and waits for it; an exception comes back to the caller.
        /// </summary>
        public static T Invoke<T>(Func<T> work)
        {
            if (IsCurrent)
                return work();
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        result = work();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
                throw new AggregateException(error);
            return result;
        }

        public static void Invoke(Action work)
        {
            Invoke<object>(() => { work(); return null; });
        }

        /// <summary>
        /// Waits until the condition, checked on the UI thread, holds; false after the timeout.
        /// </summary>
        public static bool WaitUntil(Func<bool> condition, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (true)
            {
                if (Invoke(condition))
                    return true;
                if (DateTime.UtcNow > end)
                    return false;
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Waits until the queue has been empty for a moment: the app has nothing left to do now.
        /// </summary>
        public static void WaitIdle(int quietMilliseconds = 150)
        {
            var quietSince = DateTime.UtcNow;
            while ((DateTime.UtcNow - quietSince).TotalMilliseconds < quietMilliseconds)
            {
                Invoke(() => { });
                if (queue.Count > 0)
                    quietSince = DateTime.UtcNow;
                Thread.Sleep(10);
            }
        }

        class UiSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiThread.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => UiThread.Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
