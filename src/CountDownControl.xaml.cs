/*
 * Shows a live day/hour/minute/second countdown to an end time and raises an event once that time
 * has passed. SetEndTime stores the target and starts a one-second DispatcherTimer. Each tick
 * recomputes the remaining time against the clock, shifted by the offset shared on FindDeals. When
 * the time runs out, the timer stops and the digits are zeroed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Garlalin
{
    public partial class CountDownControl : UserControl
    {
        private DispatcherTimer timer;
        private DateTime endTime;

        public delegate void CountDownEnded(object sender);
        public event CountDownEnded OnCountDownEnded;

        public CountDownControl()
        {
            InitializeComponent();

            timer = new DispatcherTimer();
            // One tick per second matches the resolution of the seconds field.
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += new EventHandler(timer_Tick);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            SetTimeValue();
        }

        public void SetEndTime(DateTime endTime) 
        {
            this.endTime = endTime;
            // The timer is started only when it is stopped, so a new end time keeps the running
            // timer going.
            if(!timer.IsEnabled)
            {
                timer.Start();
            }
            // Refreshes right away so the new end time shows without waiting up to a second for
            // the first tick.
            SetTimeValue();
        }

        public void SetTimeValue() 
        {
            // Adds the shared relativeErrorTimeSpan so the countdown follows the adjusted clock
            // rather than the raw local one.
            DateTime now = DateTime.Now.Add(Data.FindDeals.relativeErrorTimeSpan);
            TimeSpan left = endTime.Subtract(now);
            // Exactly zero remaining still takes the else branch and shows zeros without raising
            // the event.
            if (left.TotalMilliseconds < 0)
            {
                if (timer.IsEnabled)
                {
                    timer.Stop();
                }
                // Every call that finds the time has passed raises the event. After the timer
                // stops, only direct calls to SetTimeValue or SetEndTime can raise it again.
                if (OnCountDownEnded != null)
                {
                    OnCountDownEnded(this);
                }
                dayTextBlock.Text = "0";
                hourTextBlock.Text = "0";
                minuteTextBlock.Text = "0";
                secondTextBlock.Text = "0";
            }
            else
            {
                // Days are not padded and the other fields are padded to two digits. For example,
                // 1 day 2 h 3 min 4 s shows "1", "02", "03", "04".
                dayTextBlock.Text = string.Format("{0}",left.Days);
                hourTextBlock.Text = string.Format("{0:00}",left.Hours);
                minuteTextBlock.Text = string.Format("{0:00}", left.Minutes);
                secondTextBlock.Text = string.Format("{0:00}", left.Seconds);
            }
        }
    }
}
