/*
 * Runs a UI-thread timer that, while enabled, fires IntervalEvent and then IntervalEventExit with
 * the same timestamp on every tick. The timer is stopped during the handlers and restarted
 * afterwards, so each period is counted from the end of the previous tick's work. Changes to
 * Enable and Interval are announced through their own events.
 */
using System;
using System.Windows.Threading;

namespace StepGo
{
    public class MonitorManager
    {
        private bool enable;
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// The polling period in milliseconds starts at 100. The timer runs from construction on,
        /// but ticks do nothing until Enable is set to true.
        /// </summary>
        private int interval = 100;
        public MonitorManager()
        {
            timer.Interval = new TimeSpan(0, 0, 0, 0, interval);
            timer.IsEnabled = true;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

        public bool Enable
        {
            get { return enable; }
            set
            {
                enable = value;
                if (ChangeEnable != null) ChangeEnable(Enable);
            }
        }

        public event Action<bool> ChangeEnable;

        public int Interval
        {
            get { return interval; }
            set
            {
                // Listeners get the new value before the timer picks it up. A running period is
                // not restarted by this change.
                interval = value;
                if (ChangeInterval != null) ChangeInterval(Interval);
                timer.Interval = TimeSpan.FromMilliseconds(Interval);
            }
        }

        public event Action<int> ChangeInterval;


        public event Action<DateTime> IntervalEvent;
        public event Action<DateTime> IntervalEventExit;

        private void timer_Tick(object sender, EventArgs e)
        {
            // Stopping the timer here keeps ticks from piling up while the handlers run.
            timer.Stop();
            if (Enable)
            {
                DateTime dt = DateTime.Now;
                if (IntervalEvent != null) IntervalEvent(dt);
                if (IntervalEventExit != null) IntervalEventExit(dt);
            }
            timer.Start();
        }
    }
}
