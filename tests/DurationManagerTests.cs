/*
 * Checks that, while the timer runs, Duration shows an elapsed "Duration: hh:mm:ss" counter
 * followed by two spaces and DurationMessage, and shows only the message once the timer stops.
 */
using System.Threading;
using Xunit;

namespace Welsarex.Lync.CI.Manager.Tests
{
    public class DurationManagerTests
    {
        [Fact]
        public void RunningCountsSecondsBeforeTheMessage()
        {
            var duration = new DurationManager { DurationMessage = "(Mute)" };
            var ticked = new ManualResetEventSlim();
            duration.StartDurationTimer();
            Assert.Equal("Duration: 00:00:00  (Mute)", duration.Duration);
            // The handler is attached after the start, so the event is set by the next change,
            // which the test expects to be the one-second tick.
            duration.PropertyChanged += (s, e) => ticked.Set();

            Assert.True(ticked.Wait(3000));
            Assert.Equal("Duration: 00:00:01  (Mute)", duration.Duration);
            duration.StopDurationTimer();
            Assert.Equal("(Mute)", duration.Duration);
        }
    }
}
