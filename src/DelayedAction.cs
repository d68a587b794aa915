/*
 * Runs the most recently supplied action once it has stayed unchanged for a set delay, and never
 * sooner than a minimum span after the previous run. A 100 ms timer polls the state that SetAction
 * writes, and both sides lock on the timer. Each tick takes the pending action and clears it
 * inside the lock, then invokes it outside the lock. For example, with a delay of 2 s and a
 * minimum span of 5 s, an action set at t=0 runs near t=2. One set at t=3 waits until t≥7.
 */
namespace Welsarex.Lync.CI.Manager
{
    using Interfaces;
    using System;
    using System.Timers;

    public class DelayedAction
    {
        /// <summary>
        /// Pending action, or null when there is nothing to run. Each SetAction replaces it, so
        /// only the latest one survives until a tick takes it.
        /// </summary>
        private Action action = null;

        // Delay before execution
        private readonly TimeSpan delay;

        // Minimum timespan between two consecutive executions
        private readonly TimeSpan minSpan;

        /// <summary>
        /// Also serves as the lock object shared by Timer_Elapsed and SetAction.
        /// </summary>
        private readonly Timer timer;

        // Last action execution time
        private DateTime? lastExecutedTime = null;

        // Last SetAction call time
        private DateTime? lastSetTime = null;

        public DelayedAction(TimeSpan delay, TimeSpan minSpan)
        {
            this.delay = delay;
            this.minSpan = minSpan;
            this.timer = new Timer();
            // Polling interval in milliseconds, so a run can lag its due time by up to about one
            // interval.
            this.timer.Interval = 100;
            this.timer.Elapsed += this.Timer_Elapsed;

            this.timer.Start();
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Action action = null;

            lock (this.timer)
            {
                // Can we process action according to minimal span ?
                var now = DateTime.Now;
                // The first run needs no minimum span because no previous execution time exists
                // yet.
                var canProcessWithMinSpan = this.lastExecutedTime == null || ((now - this.lastExecutedTime.Value) >= this.minSpan);

                // Can we process action according to delay ?
                var canProcessWithDelay = this.action != null && lastSetTime != null && ((now - this.lastSetTime) >= this.delay);

                // Process action
                if (canProcessWithMinSpan && canProcessWithDelay)
                {
                    this.lastExecutedTime = now;
                    // The action is copied and then cleared so that it runs once; a later
                    // SetAction is needed to schedule it again.
                    action = this.action;
                    // Wait for new action
                    this.action = null;
                }
            }

            try
            {
                // The action is invoked outside the lock, so SetAction calls from other threads
                // are not blocked while it runs.
                action?.Invoke();
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed so they do not escape the timer's event
                // handler.
                ex.Log("Timer_Elapsed");
            }
        }

        public void SetAction(Action action)
        {
            lock (this.timer)
            {
                this.action = action;
                // Each call restarts the delay clock, so repeated calls keep postponing the run.
                this.lastSetTime = DateTime.Now;
            }
        }
    }
}
