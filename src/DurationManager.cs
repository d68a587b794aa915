/*
 * Counts a call's elapsed seconds with a one-second System.Timers.Timer and exposes the count as
 * localized text for binding through INotifyPropertyChanged. StartDurationTimer resets the count
 * to zero and starts ticking, and each tick adds one and raises change notices. StopDurationTimer
 * stops the timer and sets the count to -1, after which Duration shows only DurationMessage.
 * Dispose detaches the handler and releases the timer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Timers;
using Timer = System.Timers.Timer;
using Welsarex.Language;

namespace Welsarex.Lync.CI.Manager
{
    public class DurationManager : System.ComponentModel.INotifyPropertyChanged
    {

        private Timer _durationTimer;
        public string StartDateTime { get; set; }

        public int DurationSec = -1;

        string _durationMessage = string.Empty;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public DurationManager()
        {
            _durationTimer = new Timer();
            _durationTimer.Elapsed += durationTimer_Elapsed;
            _durationTimer.Interval = 1000; // 1000 ms = 1 second
        }

        /// <summary>
        /// Detaches the handler and disposes the timer, which stops it.
        /// </summary>
        public void Dispose()
        {
            _durationTimer.Elapsed -= durationTimer_Elapsed;
            _durationTimer.Dispose();
        }

        #region Duration
        // get the Duration form the call
        public string Duration
        {
            get
            {
                if (DurationSec < 0)
                    return DurationMessage;

                // For example, a DurationSec of 3725 gives 1 hour, 2 minutes and 5 seconds,
                // formatted 01:02:05 after the label; the Days part is not shown, so hours wrap
                // after 24.
                var ts = new TimeSpan(0, 0, DurationSec);

                return string.Format(LangManager.GetValue("LABEL_DURATION", "Duration:") + " {0:00}:{1:00}:{2:00}  {3}",
                                     ts.Hours, ts.Minutes, ts.Seconds, DurationMessage);
            }
        }
        #endregion

        #region durationTimer_Elapsed
        /// <summary>
        /// System.Timers raises Elapsed on a thread-pool thread, so the increment and the
        /// PropertyChanged handlers run there.
        /// </summary>
        void durationTimer_Elapsed(object sender, EventArgs e)
        {
            DurationSec++;

            RaisePropertyChanged("Duration");
            RaisePropertyChanged("DurationTooltip");
        } 
        #endregion
        #region StartDurationTimer

        public void StartDurationTimer()
        {
            // Stores the local start time as text in the current culture's format.
            StartDateTime = DateTime.Now.ToString();
            _durationTimer.Start();
            DurationSec = 0;
            RaisePropertyChanged("Duration");
        }
        #endregion
        #region StopDurationTimer

        public void StopDurationTimer()
        {
            _durationTimer.Stop();
            DurationSec = -1;
            RaisePropertyChanged("Duration");
        }

        #endregion

        public string DurationMessage
        {
            get { return _durationMessage; }
            set
            {
                _durationMessage = value;
                RaisePropertyChanged("Duration");
                RaisePropertyChanged("DurationTooltip");
            }
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
