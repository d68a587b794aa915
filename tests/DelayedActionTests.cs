/*
 * Checks DelayedAction, with the tests passing a delay as the first constructor argument and a
 * minimum span between runs as the second. One test shows that a later SetAction replaces a
 * pending action, and the other shows that a second run waits out the minimum span after the
 * first.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Xunit;

namespace Welsarex.Lync.CI.Manager.Tests
{
    public class DelayedActionTests
    {
        [Fact]
        public void OnlyTheLastActionSetRuns()
        {
            var runs = new BlockingCollection<string>();
            var delayed = new DelayedAction(TimeSpan.FromSeconds(1), TimeSpan.Zero);

            delayed.SetAction(() => runs.Add("first"));
            // The 100 ms pause keeps the second SetAction well inside the one-second delay, so it
            // replaces the first action instead of queuing after it.
            Thread.Sleep(100);
            delayed.SetAction(() => runs.Add("last"));

            Assert.True(runs.TryTake(out var run, 3000));
            Assert.Equal("last", run);
            // Nothing arriving within a further 400 ms shows the first action was dropped, not
            // just run later.
            Assert.False(runs.TryTake(out run, 400));
        }

        [Fact]
        public void NextRunWaitsTheMinimumSpan()
        {
            var runs = new BlockingCollection<DateTime>();
            var delayed = new DelayedAction(TimeSpan.Zero, TimeSpan.FromSeconds(1));

            delayed.SetAction(() => runs.Add(DateTime.Now));
            Assert.True(runs.TryTake(out var first, 2000));
            delayed.SetAction(() => runs.Add(DateTime.Now));

            Assert.True(runs.TryTake(out var second, 3000));
            // The 900 ms lower bound allows 100 ms of timer slack under the one-second span.
            Assert.InRange(second - first, TimeSpan.FromMilliseconds(900), TimeSpan.FromSeconds(3));
        }
    }
}
