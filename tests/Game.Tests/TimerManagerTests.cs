/*
 * Drives the singleton TimerManager by hand to pin down its timing rules. These cover real-time
 * timers that run once or loop, frame timers counted in OnUpdate calls, pause and resume,
 * clearing, and the LaterManager queue that runs on the same updates. xUnit builds a new instance
 * for each test, so the constructor's OnStart resets the shared timers every time. Real-time tests
 * sleep well past a timer's delay before calling OnUpdate, so a run depends on the time elapsed
 * rather than on how many updates were made.
 */
using System.Threading;
using ValroVo;
using ValroVo.Timer;
using Xunit;

namespace Game.Tests
{
    /// <summary>TimerManager driven by hand: each test starts it afresh and calls OnUpdate as the game's loop would.</summary>
    [Collection("InProcess")]
    public class TimerManagerTests
    {
        /// <summary>
        /// Every test works through this one process-wide instance, and the static TimerManager
        /// calls act on it, as the updates below show.
        /// </summary>
        private readonly TimerManager mTimers = Singleton<TimerManager>.Instance;

        // Lambdas of one scope share a hash code, so each timer of a test gets its own name.
        public TimerManagerTests() => mTimers.OnStart();

        [Fact]
        public void OnceRunsOnceAfterItsDelayAndCoverRestartsIt()
        {
            int now = 0, shortRuns = 0, longRuns = 0;
            // With delay 0 the callback runs at once inside Once, before any update.
            TimerManager.Once(eTimerName.Main, 0, true, _ => now++);
            TimerManager.Once(eTimerName.CallLater, 20, true, _ => shortRuns++);
            // A second registration under the same name, flagged true, takes the place of the
            // first: after both updates shortRuns is 1, not 2.
            TimerManager.Once(eTimerName.CallLater, 20, true, _ => shortRuns++);
            TimerManager.Once(eTimerName.KillSound, 10_000, true, _ => longRuns++);
            Assert.Equal(1, now);
            // 60 ms clears the 20 ms delay; the second update, about 100 ms in, shows that a Once
            // timer does not fire again.
            Thread.Sleep(60);
            mTimers.OnUpdate();
            Thread.Sleep(40);
            mTimers.OnUpdate();
            Assert.Equal((1, 0), (shortRuns, longRuns));
        }

        [Fact]
        public void LoopRunsOncePerUpdateSkippingMissedRunsOrCatchingUpUntilCleared()
        {
            int loop = 0, group = 0, caughtUp = 0;
            // Kept in a variable so Clear below receives the same delegate that was registered.
            delITimerHander tick = _ => loop++;
            TimerManager.Loop(eTimerName.EnemyAI, 20, tick);
            TimerManager.Loop(eTimerName.FrameAnimation, 20, _ => group++);
            // With the trailing arguments this loop catches up: 110 ms holds five 20 ms periods,
            // and at least 4 are required to allow for sleep jitter, while the plain loops above
            // run once per update however many periods passed.
            TimerManager.Loop(eTimerName.QteGameCountdown, 20, _ => caughtUp++, null, true, true);
            Thread.Sleep(110);
            mTimers.OnUpdate();
            Assert.Equal((1, 1), (loop, group));
            Assert.True(caughtUp >= 4, caughtUp.ToString());
            Thread.Sleep(40);
            mTimers.OnUpdate();
            Assert.Equal((2, 2), (loop, group));
            // Clear removes one handler under a name; ClearAll removes every timer under its name.
            TimerManager.Clear(eTimerName.EnemyAI, tick);
            TimerManager.ClearAll(eTimerName.FrameAnimation);
            Thread.Sleep(40);
            mTimers.OnUpdate();
            Assert.Equal((2, 2), (loop, group));
        }

        [Fact]
        public void FrameTimersCountUpdates()
        {
            int once = 0, loop = 0;
            // A frame delay of 2 fires on the third OnUpdate after registration.
            TimerManager.FrameOnce(eTimerName.GamePauseOnce, 2, true, _ => once++);
            TimerManager.FrameLoop(eTimerName.EnemyAI, 2, _ => loop++);
            mTimers.OnUpdate();
            mTimers.OnUpdate();
            Assert.Equal((0, 0), (once, loop));
            mTimers.OnUpdate();
            Assert.Equal((1, 1), (once, loop));
            // The loop keeps a two-update period: it fired on update 3 and fires again on 5 and 7,
            // so 7 updates give 3 runs.
            for (int i = 0; i < 4; i++) mTimers.OnUpdate();
            Assert.Equal((1, 3), (once, loop));
        }

        [Fact]
        public void PauseStopsBothClocksAndResumeDoesNotCatchUp()
        {
            int timed = 0, framed = 0;
            TimerManager.Once(eTimerName.QteGameCountdown, 60, true, _ => timed++);
            TimerManager.FrameOnce(eTimerName.GamePauseOnce, 1, true, _ => framed++);
            TimerManager.Pause();
            // Updates while paused, even after 120 ms, count toward neither timer.
            mTimers.OnUpdate();
            Thread.Sleep(120);
            mTimers.OnUpdate();
            mTimers.OnUpdate();
            Assert.Equal((0, 0), (timed, framed));
            TimerManager.Resume();
            // After Resume the frame timer fires on the second update, as it would from a fresh
            // start, and the 60 ms timer still has not fired because the paused 120 ms was not
            // counted.
            mTimers.OnUpdate();
            mTimers.OnUpdate();
            Assert.Equal((0, 1), (timed, framed));
            // Only time after Resume counts, so 120 ms more lets it fire.
            Thread.Sleep(120);
            mTimers.OnUpdate();
            Assert.Equal(1, timed);
        }

        [Fact]
        public void CallLaterRunsEveryQueuedCallbackOnALaterUpdateAndOneMayQueueItselfAgain()
        {
            var later = Singleton<LaterManager>.Instance;
            later.OnStart();
            int again = 0, other = 0;
            delITimerHander repeat = null;
            // Re-queues itself from inside its own callback until again reaches 3. Each queued
            // call runs on a later update, so three runs need at least three updates, and six
            // leave room.
            repeat = _ => { if (++again < 3) later.CallLater(repeat); };
            later.CallLater(repeat);
            later.CallLater(_ => other++);
            for (int i = 0; i < 6; i++) mTimers.OnUpdate();
            Assert.Equal((3, 1), (again, other));
        }

        /// <summary>GAPS §2.1: a purge recycling a spent timer must not unregister the live one sharing its key.</summary>
        [Fact]
        public void ClearStopsALiveTimerAfterItsSpentTwinIsPurged()
        {
            int runs = 0;
            delITimerHander chain = _ => runs++;
            // Once it has run after two updates, this timer is spent but can stay registered under
            // this name and delegate until a purge.
            TimerManager.FrameOnce(eTimerName.PopupDialogCoinEffect, 1, false, chain);
            mTimers.OnUpdate();
            mTimers.OnUpdate();
            Assert.Equal(1, runs);
            // A live loop under the same name and the same delegate as the spent timer, so the two
            // share a key.
            TimerManager.FrameLoop(eTimerName.PopupDialogCoinEffect, 1, chain, null, false);
            for (int frame = 3; frame <= 200; frame++) mTimers.OnUpdate(); // frame 200 purges
            // The purge has removed the spent twin, and Clear must still find and stop the live
            // loop; runs stays frozen from here.
            TimerManager.Clear(eTimerName.PopupDialogCoinEffect, chain);
            int cleared = runs;
            for (int i = 0; i < 5; i++) mTimers.OnUpdate();
            Assert.Equal(cleared, runs);
        }
    }
}
