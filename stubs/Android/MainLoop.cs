// Stand-in for Android's main looper: one thread runs the posted work and the due timers in order. The host
// (stubs/AndroidHost) runs it and asks it whether the app has gone quiet.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Android.OS
{
    public sealed class MainLoop : SynchronizationContext
    {
        private readonly object _lock = new object();
        private readonly Queue<Action> _queue = new Queue<Action>();
        private readonly List<KeyValuePair<DateTime, Action>> _timers = new List<KeyValuePair<DateTime, Action>>();
        private Thread _thread;
        private bool _busy;
        private bool _stopped;
        private int _operations;
        private DateTime _lastActivity = DateTime.UtcNow;

        /// <summary>Gets the loop that runs the app's main thread.</summary>
        public static MainLoop Current { get; private set; }

        /// <summary>Raised on this thread each time the posted work has run out (as Android's idle handlers).</summary>
        public event Action Idle;

        public bool IsMainThread => Thread.CurrentThread == _thread;

        /// <summary>Gets the async void methods started on this thread and not yet finished.</summary>
        public int Operations => Volatile.Read(ref _operations);

        public DateTime LastActivity
        {
            get { lock (_lock) return _lastActivity; }
        }

        /// <summary>Gets whether work is running or waiting to run.</summary>
        public bool IsBusy
        {
            get { lock (_lock) return _busy || _queue.Count > 0; }
        }

        public DateTime NextTimer
        {
            get { lock (_lock) return NextTimerUnlocked(); }
        }

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread)
            {
                d(state);
                return;
            }

            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Enqueue(() =>
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }

            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

        /// <summary>Runs callback after interval on this thread, again and again while it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (_lock)
            {
                _timers.Add(new KeyValuePair<DateTime, Action>(DateTime.UtcNow + interval, () =>
                {
                    if (callback())
                    {
                        StartTimer(interval, callback);
                    }
                }));
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>Makes the calling thread the main thread: runs start, then all work posted, until Stop.</summary>
        public void Run(Action start)
        {
            _thread = Thread.CurrentThread;
            Current = this;
            SetSynchronizationContext(this);
            Enqueue(start);
            while (true)
            {
                Action next;
                lock (_lock)
                {
                    while (!TryTake(out next))
                    {
                        if (_stopped)
                        {
                            return;
                        }

                        var wait = NextTimerUnlocked() - DateTime.UtcNow;
                        Monitor.Wait(_lock, wait > TimeSpan.FromSeconds(1) ? TimeSpan.FromSeconds(1) : wait < TimeSpan.Zero ? TimeSpan.Zero : wait);
                    }

                    _busy = true;
                }

                Execute(next);
                lock (_lock)
                {
                    next = _queue.Count == 0 ? Idle : null;
                }

                Execute(next);

                lock (_lock)
                {
                    _busy = false;
                    _lastActivity = DateTime.UtcNow;
                }
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                _stopped = true;
                Monitor.PulseAll(_lock);
            }
        }

        private void Enqueue(Action action)
        {
            lock (_lock)
            {
                _queue.Enqueue(action);
                _lastActivity = DateTime.UtcNow;
                Monitor.PulseAll(_lock);
            }
        }

        private void Execute(Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception e)
            {
                // What the app's code threw on the main thread goes to standard error.
                Console.Error.WriteLine("! " + e);
            }
        }

        private bool TryTake(out Action next)
        {
            var now = DateTime.UtcNow;
            for (var i = 0; i < _timers.Count; i++)
            {
                if (_timers[i].Key <= now)
                {
                    _queue.Enqueue(_timers[i].Value);
                    _timers.RemoveAt(i--);
                }
            }

            next = _stopped || _queue.Count == 0 ? null : _queue.Dequeue();
            return next != null;
        }

        private DateTime NextTimerUnlocked() => _timers.Count == 0 ? DateTime.MaxValue : _timers.Min(t => t.Key);
    }
}
