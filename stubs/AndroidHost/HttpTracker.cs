// Counts the HTTP requests in flight in this process: every HttpClient reports the start and the end of each
// request to the "HttpHandlerDiagnosticListener", so the host knows when the app still waits for an answer.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace AndroidHost
{
    internal sealed class HttpTracker : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        private static int _installed;
        private static int _inFlight;
        private static long _lastChange = DateTime.UtcNow.Ticks;

        public static int InFlight => Volatile.Read(ref _inFlight);

        public static DateTime LastChange => new DateTime(Interlocked.Read(ref _lastChange), DateTimeKind.Utc);

        public static void Install()
        {
            if (Interlocked.Exchange(ref _installed, 1) == 0)
            {
                DiagnosticListener.AllListeners.Subscribe(new HttpTracker());
            }
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
            {
                listener.Subscribe(this, (name, request, context) => true);
            }
        }

        public void OnNext(KeyValuePair<string, object> value)
        {
            if (value.Key == "System.Net.Http.HttpRequestOut.Start" || value.Key == "System.Net.Http.HttpRequestOut.Stop")
            {
                Interlocked.Add(ref _inFlight, value.Key.EndsWith(".Start") ? 1 : -1);
                Interlocked.Exchange(ref _lastChange, DateTime.UtcNow.Ticks);
            }
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }
}
