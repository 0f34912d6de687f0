using ValroVo;
using ValroVo.Animation;
using Xunit;

namespace Game.Tests
{
    [Collection("InProcess")]
    public class PoolTests
    {
        /// <summary>A delayed pool builds its retained objects one a tick, then stops (FrameAnimation retains none).</summary>
        [Fact]
        public void ADelayedPoolStopsBuildingOnceItHoldsItsRetainedObjects()
        {
            var pool = new Pool<FrameAnimation>(EPoolType.FrameAnimation, true);
            for (int i = 0; i < 5; i++) pool.OnUpdate(16);
            var rented = pool.RentObject();
            // Giving it back shrinks the pool to nothing: the next object is the one after those built so far.
            pool.GiveBackObject(rented.PoolObjectId);
            Assert.Equal(-1, rented.PoolObjectId);
            Assert.Equal(1, pool.RentObject().PoolObjectId);
        }
    }
}
