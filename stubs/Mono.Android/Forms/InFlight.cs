// Part of the Xamarin.Forms.Platform.Android stand-in (the text screen): tells whether the app still has work in
// flight (HTTP requests under way, CPU in use), so the screen prints once the phone has settled, as a person
// would look at the screen once it stops changing.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    internal static class InFlight
    {
        private static int requests;
        private static bool listening;
        private static readonly object sync = new object();

        /// <summary>HTTP requests sent and not yet answered.</summary>
        public static int Requests => Volatile.Read(ref requests);

        /// <summary>Listens to the runtime's HTTP diagnostics (when the runtime has them).</summary>
        public static void Listen()
        {
            lock (sync)
            {
                if (listening)
                    return;
                listening = true;
            }
            try
            {
                var listenerType = Type.GetType("System.Diagnostics.DiagnosticListener, System.Diagnostics.DiagnosticSource");
                var all = listenerType?.GetProperty("AllListeners", BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as IObservable<object>;
                all?.Subscribe(new Observer<object>(listener =>
                {
                    var name = listener.GetType().GetProperty("Name")?.GetValue(listener) as string;
                    if (name == "HttpHandlerDiagnosticListener" && listener is IObservable<KeyValuePair<string, object>> events)
                        events.Subscribe(new Observer<KeyValuePair<string, object>>(OnHttpEvent));
                }));
            }
            catch (Exception)
            {
                // Without the diagnostics only the UI queue and the CPU tell when the phone has settled.
            }
        }

        private static void OnHttpEvent(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                Interlocked.Increment(ref requests);
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop" && Interlocked.Decrement(ref requests) < 0)
                Interlocked.Exchange(ref requests, 0);
        }

        private sealed class Observer<T> : IObserver<T>
        {
            private readonly Action<T> next;

            public Observer(Action<T> next) => this.next = next;

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }

            public void OnNext(T value) => next(value);
        }

        /// <summary>
        /// Waits until the UI thread is idle, no request is under way and the process is (nearly) not using the CPU,
        /// continuously for <paramref name="quiet"/>, running <paramref name="sync"/> on the UI thread meanwhile
        /// (the screen's renderer pass), and at least <paramref name="minimum"/> in all (short delays the app starts
        /// with a command, such as a drawer closing a moment after its page changed, run out meanwhile). Gives up after
        /// <paramref name="limit"/>.
        /// </summary>
        public static void Settle(Action sync, TimeSpan quiet, TimeSpan minimum, TimeSpan limit)
        {
            var process = Process.GetCurrentProcess();
            var wall = Stopwatch.StartNew();
            var quietSince = (TimeSpan?)null;
            process.Refresh();
            var cpu = process.TotalProcessorTime;
            var sample = wall.Elapsed;
            for (int round = 0; wall.Elapsed < limit; round++)
            {
                // The renderer pass runs every 100 ms; its own CPU time does not count as the app's work.
                var syncTime = TimeSpan.Zero;
                if (round % 4 == 0)
                {
                    var started = wall.Elapsed;
                    if (!UiThread.TryInvoke(() =>
                    {
                        sync();
                        return true;
                    }, limit - wall.Elapsed, out _))
                        return;
                    syncTime = wall.Elapsed - started;
                }
                Thread.Sleep(25);
                process.Refresh();
                var cpuNow = process.TotalProcessorTime;
                var now = wall.Elapsed;
                double load = ((cpuNow - cpu) - syncTime).TotalMilliseconds / Math.Max(1, (now - sample).TotalMilliseconds);
                cpu = cpuNow;
                sample = now;
                bool busy = UiThread.IsBusy || PhoneTicker.Running || Requests > 0 || load > 0.35;
                if (busy)
                {
                    quietSince = null;
                    continue;
                }
                quietSince = quietSince ?? now;
                if (now - quietSince.Value >= quiet && now >= minimum)
                    break;
            }
        }
    }
}
