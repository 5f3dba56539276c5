/*
 * Delays the execution of a following Personnage. Execute starts a one-shot DispatcherTimer for
 * duration milliseconds, and its tick stops and drops that timer before calling Execute on next.
 * Stop cancels every pending timer and passes Stop on to next, and Min and Max add this delay to
 * next's values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace RoobatTestArbres
{
    class Link
    {
        private Personnage next;
        private int duration;
        /// <summary>
        /// Holds each timer started by Execute that has not ticked yet, so Stop can cancel all of
        /// them when Execute ran several times.
        /// </summary>
        private List<DispatcherTimer> timers = new List<DispatcherTimer>();

        public Personnage Next
        {
            get
            {
                return next;
            }
        }

        public double Duration
        {
            get
            {
                return duration;
            }
        }

        public Link(Personnage nx, int dur)
        {
            next = nx;
            duration = dur;
        }

        public void Stop()
        {
            foreach (DispatcherTimer timer in timers)
            {
                timer.Stop();
            }
            timers.Clear();
            next.Stop();
        }

        public void Execute()
        {
            DispatcherTimer timer = new DispatcherTimer();
            timers.Add(timer);
            // duration is read as milliseconds, so 500 gives a half-second wait.
            timer.Interval = new TimeSpan(0, 0, 0, 0, duration);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer timer = (DispatcherTimer)sender;
            timer.Stop();
            timers.Remove(timer);
            next.Execute();
        }

        public int Min()
        {
            return duration + next.Min();
        }

        public int Max()
        {
            return duration + next.Max();
        }
    }
}
