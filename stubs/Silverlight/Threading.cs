// Silverlight stand-in: the one UI thread's dispatcher, its timers and the frame clock.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Media;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        internal sealed class Scheduled
        {
            public TimeSpan Due;
            public long Order;
            public Action Action;
        }

        /// <summary>
        /// A fixed 16 ms frame, where Silverlight's frame rate follows the plugin's MaxFrameRate
        /// setting.
        /// </summary>
        private static readonly TimeSpan Frame = TimeSpan.FromMilliseconds(16);
        private readonly object gate = new object();
        private readonly List<Scheduled> scheduled = new List<Scheduled>();
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private TimeSpan nextFrame;
        private long order;
        private bool running = true;

        /// <summary>
        /// Returns nothing, where Silverlight's BeginInvoke returns a DispatcherOperation.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            Schedule(TimeSpan.Zero, a);
        }

        internal Scheduled Schedule(TimeSpan delay, Action a)
        {
            lock (gate)
            {
                Scheduled s = new Scheduled { Due = clock.Elapsed + delay, Order = order++, Action = a };
                scheduled.Add(s);
                Monitor.PulseAll(gate);
                return s;
            }
        }

        internal void Cancel(Scheduled s)
        {
            lock (gate)
            {
                scheduled.Remove(s);
            }
        }

        internal void Shutdown()
        {
            lock (gate)
            {
                running = false;
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>
        /// Runs what is due in order of time, then of posting, and raises a frame every 16 ms.
        /// </summary>
        internal void Run()
        {
            while (true)
            {
                Action next = null;
                lock (gate)
                {
                    while (next == null)
                    {
                        if (!running)
                        {
                            return;
                        }
                        TimeSpan now = clock.Elapsed;
                        Scheduled first = null;
                        foreach (Scheduled s in scheduled)
                        {
                            if (first == null || s.Due < first.Due || (s.Due == first.Due && s.Order < first.Order))
                            {
                                first = s;
                            }
                        }
                        if (first != null && first.Due <= now)
                        {
                            scheduled.Remove(first);
                            next = first.Action;
                        }
                        else if (now >= nextFrame)
                        {
                            nextFrame = now + Frame;
                            next = CompositionTarget.OnRendering;
                        }
                        else
                        {
                            TimeSpan until = first != null && first.Due < nextFrame ? first.Due : nextFrame;
                            Monitor.Wait(gate, until - now);
                        }
                    }
                }
                Invoke(next);
            }
        }

        /// <summary>
        /// An exception raises Application.UnhandledException; left unhandled, it ends the host.
        /// </summary>
        private static void Invoke(Action a)
        {
            try
            {
                a();
            }
            catch (Exception ex)
            {
                ApplicationUnhandledExceptionEventArgs e = new ApplicationUnhandledExceptionEventArgs(ex);
                if (Application.Current != null)
                {
                    Application.Current.OnUnhandledException(e);
                }
                if (!e.Handled)
                {
                    throw;
                }
            }
        }
    }

    public class DispatcherTimer
    {
        private readonly Dispatcher dispatcher = Deployment.Current.Dispatcher;
        private Dispatcher.Scheduled pending;

        public TimeSpan Interval { get; set; }

        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            pending = dispatcher.Schedule(Interval, Fire);
        }

        public void Stop()
        {
            if (pending != null)
            {
                dispatcher.Cancel(pending);
                pending = null;
            }
        }

        private void Fire()
        {
            pending = dispatcher.Schedule(Interval, Fire);
            if (Tick != null)
            {
                Tick(this, EventArgs.Empty);
            }
        }
    }
}
