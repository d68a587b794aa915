using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace Welsarex.Lync.CI.Manager.Tests
{
    public class DurationManagerTests
    {
        [Fact]
        public void NotRunningShowsTheMessage()
        {
            var duration = new DurationManager();
            var changed = new List<string>();
            duration.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            duration.DurationMessage = "(Ringing)";

            Assert.Equal("(Ringing)", duration.Duration);
            Assert.Contains("Duration", changed);
        }

        [Fact]
        public void RunningCountsSecondsBeforeTheMessage()
        {
            var duration = new DurationManager { DurationMessage = "(Mute)" };
            var ticked = new ManualResetEventSlim();
            duration.StartDurationTimer();
            Assert.Equal("Duration: 00:00:00  (Mute)", duration.Duration);
            duration.PropertyChanged += (s, e) => ticked.Set();

            Assert.True(ticked.Wait(3000));
            Assert.Equal("Duration: 00:00:01  (Mute)", duration.Duration);
            duration.StopDurationTimer();
            Assert.Equal("(Mute)", duration.Duration);
            duration.DurationSec = 3725;
            Assert.Equal("Duration: 01:02:05  (Mute)", duration.Duration);
        }
    }
}
