/*
 * Drives the EventManager singleton directly. Bind returns a handle that UnBind takes. Fire calls
 * the handlers bound to that event type with its arguments, in binding order. FireNextFrame queues
 * the event until a later OnUpdate call runs it. Handlers are always unbound so the shared
 * singleton carries nothing into other tests.
 */
using System.Collections.Generic;
using ValroVo;
using ValroVo.MEvent;
using Xunit;

namespace Game.Tests
{
    [Collection("InProcess")]
    public class EventManagerTests
    {
        private readonly EventManager mEvents = Singleton<EventManager>.Instance;

        [Fact]
        public void FireReachesEveryBoundHandlerUntilUnbound()
        {
            var got = new List<string>();
            // The handle returned here is what UnBind needs; the handler itself is not used to
            // unbind.
            var a = mEvents.Bind(eEventType.FbMultiKill, args => got.Add("a" + args[0]));
            var b = mEvents.Bind(eEventType.FbMultiKill, args => got.Add("b" + args[0]));
            mEvents.Fire(eEventType.FbMultiKill, 3);
            mEvents.UnBind(a);
            mEvents.Fire(eEventType.FbMultiKill, 4);
            // A different event type must reach neither handler, so nothing is added for 5.
            mEvents.Fire(eEventType.FbPerfectKill, 5);
            mEvents.UnBind(b);
            mEvents.Fire(eEventType.FbMultiKill, 6);
            // The result shows both handlers ran for 3 in binding order, only b for 4, and none
            // for 6.
            Assert.Equal(new[] { "a3", "b3", "b4" }, got);
        }

        [Fact]
        public void FireNextFrameWaitsForTheNextUpdateAndFiresOnce()
        {
            var got = new List<object>();
            // A handler may queue the event again: it fires on the following update.
            var bound = mEvents.Bind(eEventType.WaveChange, args =>
            {
                got.Add(args[0]);
                // The event queued from inside a handler must not run in the same OnUpdate that is
                // running this handler.
                if ((int) args[0] == 2) mEvents.FireNextFrame(eEventType.WaveChange, 3);
            });
            try
            {
                mEvents.FireNextFrame(eEventType.WaveChange, 2);
                Assert.Empty(got);
                mEvents.OnUpdate();
                Assert.Equal(new object[] { 2 }, got);
                // After two more updates, 3 must be present exactly once and 2 not repeated.
                mEvents.OnUpdate();
                mEvents.OnUpdate();
                Assert.Equal(new object[] { 2, 3 }, got);
            }
            finally
            {
                // Unbinding in finally keeps this handler off the singleton even when an assertion
                // fails.
                mEvents.UnBind(bound);
            }
        }
    }
}
