/*
 * Runs a simulated clock on a Windows Forms timer, where each tick moves the simulated time
 * forward by a fixed step and raises events. SpeedMultiplier sets how often ticks come and
 * BaseInterval sets how far each tick moves, so the simulated clock runs about SpeedMultiplier
 * times faster than real time. After every tick or Sync, TriggerChanges compares the old and new
 * times and raises second, minute and day events before the tick event. Start and Pause control
 * the timer, and Dispose releases it.
 */
using System;
using System.Windows.Forms;

namespace Common.Helpers
{
    public class TimeChangeEventArgs : EventArgs
    {
        private DateTime dateTime;

        public DateTime Now
        {
            get { return dateTime; }
            set { dateTime = value; }
        }

        public TimeChangeEventArgs(DateTime now)
        {
            dateTime = now;
        }
    }

    public class SimTimer : IDisposable
    {
        private DateTime startTime;
        private DateTime currentDateTime;
        private System.Windows.Forms.Timer timer;
        private double speedMultiplier;
        private double elapsedMilliseconds;
        /// <summary>
        /// Step scale chosen from the speed; it is recomputed on every read of BaseInterval.
        /// </summary>
        private int internalMultiplier = 1;

        public DateTime StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }
        public double ElapsedMilliseconds
        {
            get { return elapsedMilliseconds; }
            set { elapsedMilliseconds = value; }
        }
        #region Event Declaration
        public event SimTimerTick OnTick;
        public event TimeChange onTimeChange;
        public event SpeedMultiplierChange onMultiplierChange;
        public event OnPause onPause;
        public event OnResume onResume;
        public event OnNewDay onNewDay;
        public event OnNewMinute onNewMinute;
        #endregion

        public SimTimer(DateTime startDateTime, int tickInterval, double speedMultiplier)
        {
            startTime = startDateTime;
            currentDateTime = startDateTime;
            Init(tickInterval, speedMultiplier);
        }

        /// <summary>
        /// StartTime stays at DateTime's default here, as only the current simulated time is set.
        /// </summary>
        public SimTimer(int tickInterval, double speedMultiplier)
        {
            currentDateTime = DateTime.Now;
            Init(tickInterval, speedMultiplier);
        }

        public int InternalMultiplier
        {
            get { return internalMultiplier; }
            set { internalMultiplier = value; }
        }

        private int baseInterval;
        public int BaseInterval
        {
            get 
            {
                // Reading BaseInterval also sets InternalMultiplier from the speed: up to 4 gives
                // 1, up to 16 gives 2, up to 32 gives 3, and above that 4. With a base of 100 and
                // speed 8, each tick moves 200 ms and the timer fires every round(200 / 8) = 25
                // ms. That is 200 ms of simulated time per 25 ms of real time.
                if (SpeedMultiplier <= 4)
                    InternalMultiplier = 1;
                else if(SpeedMultiplier > 4 && SpeedMultiplier <= 16)
                    InternalMultiplier = 2;
                else if (SpeedMultiplier > 16 && SpeedMultiplier <= 32)
                    InternalMultiplier = 3;
                else
                    InternalMultiplier = 4;
 
                return baseInterval * InternalMultiplier; 
            }
            set { baseInterval = value; }
        }

        private void Init(int tickInterval, double speedMult)
        {
            timer = new Timer();
            BaseInterval = tickInterval;
            // Interval is set before SpeedMultiplier because the setter skips work when the value
            // is unchanged. The setter also divides by the multiplier; the interval is kept from 1
            // ms up to Int32.MaxValue, so a speed of 0 all but stops the clock.
            timer.Interval = (int)Math.Max(1, Math.Min(int.MaxValue, Math.Round(BaseInterval / speedMult)));
            SpeedMultiplier = speedMult;
            timer.Tick += new EventHandler(timer_Tick);
        }

        /// <summary>
        /// Sets the simulated time directly and raises the same change events a tick would, but not
        /// the tick event.
        /// </summary>
        public void Sync(DateTime dateTime)
        {
            DateTime oldDate = currentDateTime;
            currentDateTime = dateTime;
            TriggerChanges(oldDate);
        }

        /// <summary>
        /// Fires time change on each new whole second, new minute when the minute of day advances
        /// or wraps from 1439 (23:59) to 0, and new day when the day of year advances or wraps from
        /// the year's last day (365 or 366) to 1.
        /// </summary>
        private void TriggerChanges(DateTime old)
        {
            TimeSpan totalsecs = currentDateTime - DateTime.MinValue; 
            TimeSpan oldsecs = old - DateTime.MinValue;
            if (Math.Floor(oldsecs.TotalSeconds) < Math.Floor(totalsecs.TotalSeconds))
            {
                OnTimeChange(new TimeChangeEventArgs(currentDateTime)); 
            }
            // 23:59:40 to 00:00:10 fires, because the 1439-to-0 wrap is let through. 10:05 to
            // 10:05, or a jump back within the day, fires nothing, and a jump of several minutes
            // fires only once.
            if (!(((int)(old.TimeOfDay.TotalMinutes)   >= (int)(currentDateTime.TimeOfDay.TotalMinutes)) && !((int)(old.TimeOfDay.TotalMinutes)  == 1439 && (int)(currentDateTime.TimeOfDay.TotalMinutes) == 0)))
            {
                if (onNewMinute != null) onNewMinute(this);
            }
            // Only the day of year is compared, so a Sync back to an earlier day fires nothing and
            // a jump of many days forward fires once.
            if (!((old.Date.DayOfYear   >= currentDateTime.Date.DayOfYear) && !(old.Date.DayOfYear   >= 365 && currentDateTime.Date.DayOfYear == 1)))
            {
                if (onNewDay != null) onNewDay(this); 
            }
        }
        private void timer_Tick(object sender, EventArgs e)
        {
            DateTime oldDate = currentDateTime;
            // Each tick moves the clock by the scaled BaseInterval, not by the real time that
            // passed between ticks.
            currentDateTime = currentDateTime + TimeSpan.FromMilliseconds(BaseInterval);
            TriggerChanges(oldDate);
            // Tick subscribers run after the second, minute and day events for the same step.
            OnThisTick(e);
        }

        public double SpeedMultiplier
        {
            get { return speedMultiplier; }
            set
            {
                // Negative values and the current value are ignored, and no event fires for them.
                if (value >= 0 && value != speedMultiplier)
                {
                    double oldValue = speedMultiplier;
                    speedMultiplier = value;
                    // BaseInterval is read after the new speed is stored, so the step scale
                    // matches the new speed.
                    timer.Interval = (int)Math.Max(1, Math.Min(int.MaxValue, Math.Round(BaseInterval / SpeedMultiplier)));
                    if (onMultiplierChange != null)
                        onMultiplierChange(this, SpeedMultiplier, oldValue);
                }
            }
        }

        public void Start()
        {
            timer.Start();
            // onResume also fires on the first Start, not only after a Pause.
            if (onResume != null) onResume(this); 
        }

        public void Pause()
        {
            timer.Stop();
            if (onPause != null) onPause(this);
        }

        public void PauseNoNotify()
        {
            timer.Stop();
        }

        public DateTime Now
        {
            get { return currentDateTime; }
        }

        public bool Paused
        {
            // Also true before the first Start, as a new Timer is not enabled.
            get { return !timer.Enabled; }
        }

        protected virtual void OnThisTick(EventArgs e)
        {
            if (OnTick != null) OnTick(this, e);
        }

        protected virtual void OnTimeChange(TimeChangeEventArgs e)
        {
            if (onTimeChange != null) onTimeChange(this, e);
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
