// Stand-in for Android's main looper: one UI thread whose SynchronizationContext brings awaits back to it, and its timers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class MainThread : SynchronizationContext
    {
        public static readonly MainThread Instance = new MainThread();

        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        readonly List<(TimeSpan Due, TimeSpan Interval, Func<bool> Tick)> _timers = new List<(TimeSpan, TimeSpan, Func<bool>)>();
        readonly Stopwatch _clock = Stopwatch.StartNew();
        readonly Thread _thread;
        readonly Timer _poll;
        TimeSpan _skipped;
        int _busy;

        MainThread()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            _thread.Start();
            // Due timers are checked only by this 50 ms poll and by Skip, so a timer can run up to
            // about 50 ms after its due time, while an Android handler posts the callback for its
            // due time.
            _poll = new Timer(_ => FireDueTimers(), null, 50, 50);
        }

        /// <summary>Runs after each piece of UI work (the platform's layout and page events).</summary>
        internal static Action AfterEach;

        /// <summary>An exception thrown on the UI thread; on Android it would end the app.</summary>
        public static event Action<Exception> Crashed;

        public bool IsCurrent => Thread.CurrentThread == _thread;

        /// <summary>No UI work queued or running.</summary>
        public bool IsIdle => Volatile.Read(ref _busy) == 0;

        /// <summary>The device's clock: real time plus the time skipped by Skip.</summary>
        public TimeSpan Now
        {
            get
            {
                lock (_timers)
                {
                    return _clock.Elapsed + _skipped;
                }
            }
        }

        public TimeSpan? NextTimer
        {
            get
            {
                lock (_timers)
                {
                    return _timers.Count == 0 ? (TimeSpan?)null : _timers.Min(t => t.Due);
                }
            }
        }

        /// <summary>Moves the clock on, so the timers due by then fire.</summary>
        public void Skip(TimeSpan time)
        {
            lock (_timers)
            {
                _skipped += time;
            }
            FireDueTimers();
        }

        public void StartTimer(TimeSpan interval, Func<bool> tick)
        {
            lock (_timers)
            {
                _timers.Add((Now + interval, interval, tick));
            }
        }

        void FireDueTimers()
        {
            lock (_timers)
            {
                var now = Now;
                foreach (var timer in _timers.Where(t => t.Due <= now).OrderBy(t => t.Due).ToList())
                {
                    _timers.Remove(timer);
                    Post(() =>
                    {
                        if (timer.Tick())
                        {
                            StartTimer(timer.Interval, timer.Tick);
                        }
                    });
                }
            }
        }

        public void Post(Action action)
        {
            Interlocked.Increment(ref _busy);
            _queue.Add(action);
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the action on the UI thread and waits for it; its exception is thrown here.</summary>
        public void Invoke(Action action)
        {
            if (IsCurrent)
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

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                    AfterEach?.Invoke();
                }
                catch (Exception e)
                {
                    // An exception from a UI action is passed to Crashed, and the loop then goes
                    // on to the next queued action, while on Android an uncaught exception on the
                    // main thread ends the process.
                    Crashed?.Invoke(e);
                }
                finally
                {
                    Interlocked.Decrement(ref _busy);
                }
            }
        }
    }
}
