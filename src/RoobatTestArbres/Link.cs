using System;
using System.Windows.Threading;

namespace RoobatTestArbres
{
    class Link
    {
        private Personnage next;
        private int duration;
        private DispatcherTimer timer;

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

        /// <summary>
        /// dur is in milliseconds; Min and Max add it to the next character's own totals.
        /// </summary>
        public Link(Personnage nx, int dur)
        {
            next = nx;
            duration = dur;
        }

        public void Stop()
        {
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
            // Stop propagates down the chain even when this link's timer has not started.
            next.Stop();
        }

        public void Execute()
        {
            // A fresh timer per run; timer_Tick stops it so each link fires only once per Execute.
            timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, duration);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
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
