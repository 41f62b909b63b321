// Stand-in for the phone's main (UI) thread and its message queue (Android's main Looper), part of the
// Xamarin.Forms.Platform.Android stand-in: one thread runs every posted action in order, delayed actions run
// when due, and `await` on this thread comes back to it (its SynchronizationContext posts here).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Platform.Android
{
    public static class UiThread
    {
        private static readonly object sync = new object();
        private static readonly Queue<Action> queue = new Queue<Action>();
        private static readonly List<(long due, long seq, Action action)> delayed = new List<(long, long, Action)>();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static Thread thread;
        private static bool running;
        private static long sequence;

        /// <summary>Raised (on the UI thread) with an exception that escaped a posted action: on a phone, the app's crash.</summary>
        public static event Action<Exception> Crashed;

        /// <summary>True while an action runs or is queued (delayed actions that are not yet due do not count).</summary>
        public static bool IsBusy
        {
            get
            {
                lock (sync)
                    return running || queue.Count > 0 || (delayed.Count > 0 && delayed[0].due <= clock.ElapsedMilliseconds);
            }
        }

        public static bool IsCurrent => thread != null && Thread.CurrentThread == thread;

        /// <summary>True while posted actions wait their turn (the one running does not count).</summary>
        public static bool HasQueued
        {
            get
            {
                lock (sync)
                    return queue.Count > 0;
            }
        }

        /// <summary>Starts the thread (once).</summary>
        public static void Start()
        {
            lock (sync)
            {
                if (thread != null)
                    return;
                thread = new Thread(Loop) { IsBackground = true, Name = "main" };
                thread.Start();
            }
        }

        public static void Post(Action action)
        {
            Start();
            lock (sync)
            {
                queue.Enqueue(action);
                Monitor.PulseAll(sync);
            }
        }

        public static void PostDelayed(Action action, TimeSpan delay)
        {
            Start();
            lock (sync)
            {
                long due = clock.ElapsedMilliseconds + (long)Math.Max(0, delay.TotalMilliseconds);
                var entry = (due, sequence++, action);
                int index = delayed.FindIndex(d => d.due > due);
                delayed.Insert(index < 0 ? delayed.Count : index, entry);
                Monitor.PulseAll(sync);
            }
        }

        /// <summary>Runs <paramref name="func"/> on the UI thread and waits for its result (runs inline when already there).</summary>
        public static T Invoke<T>(Func<T> func)
        {
            if (IsCurrent)
                return func();
            var done = new TaskCompletionSource<T>();
            Post(() =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        /// <summary>As Invoke, but gives up waiting after <paramref name="timeout"/> (the UI thread is stuck): false then.</summary>
        public static bool TryInvoke<T>(Func<T> func, TimeSpan timeout, out T result)
        {
            if (IsCurrent)
            {
                result = func();
                return true;
            }
            var done = new TaskCompletionSource<T>();
            Post(() =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            if (!((IAsyncResult)done.Task).AsyncWaitHandle.WaitOne(timeout))
            {
                result = default;
                return false;
            }
            result = done.Task.GetAwaiter().GetResult();
            return true;
        }

        public static void Invoke(Action action) => Invoke(() =>
        {
            action();
            return true;
        });

        /// <summary>Waits until nothing runs or is queued; false when <paramref name="timeout"/> passed first.</summary>
        public static bool WaitIdle(TimeSpan timeout)
        {
            var until = DateTime.UtcNow + timeout;
            while (IsBusy)
            {
                if (DateTime.UtcNow > until)
                    return false;
                Thread.Sleep(5);
            }
            return true;
        }

        private static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext());
            while (true)
            {
                Action next;
                lock (sync)
                {
                    while (true)
                    {
                        long now = clock.ElapsedMilliseconds;
                        if (delayed.Count > 0 && delayed[0].due <= now)
                        {
                            queue.Enqueue(delayed[0].action);
                            delayed.RemoveAt(0);
                            continue;
                        }
                        if (queue.Count > 0)
                            break;
                        int wait = delayed.Count > 0 ? (int)Math.Max(1, delayed[0].due - now) : Timeout.Infinite;
                        Monitor.Wait(sync, wait);
                    }
                    next = queue.Dequeue();
                    running = true;
                }
                try
                {
                    next();
                }
                catch (Exception e)
                {
                    try
                    {
                        Crashed?.Invoke(e);
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    lock (sync)
                        running = false;
                }
            }
        }

        private sealed class UiSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiThread.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
