/*
 * Owns one pool per EPoolType, keyed by type, ticks every pool on each update and hands pools out
 * by type. OnStart registers the only pool, one for FrameAnimation.
 */
using System.Collections.Generic;
using ValroVo.Animation;


namespace ValroVo
{
    /// <summary>
    /// 对象池管理器   2017-11-22 13:46
    /// </summary>
    public class PoolManager : Singleton<PoolManager>
    {

        private readonly Dictionary<EPoolType, object> mPoolMap = new Dictionary<EPoolType, object>();



        public void OnStart()
        {
            mPoolMap.Add(EPoolType.FrameAnimation, new Pool<FrameAnimation>(EPoolType.FrameAnimation));
        }

        public void OnUpdate(long elapseTime)
        {
            var iter = mPoolMap.GetEnumerator();
            while (iter.MoveNext())
            {
                // Pools are stored as object, so each one is cast to IPool to be ticked.
                IPool pool = iter.Current.Value as IPool;
                pool.OnUpdate(elapseTime);
            }
        }

        public Pool<T> GetPool<T>(EPoolType type) where T : PoolObject, new ()
        {
            object pool;
            if (!mPoolMap.TryGetValue(type, out pool))
            {
                // Null before OnStart has run, or for a type with no registered pool.
                return null;
            }

            // The cast throws if T is not the type the pool was built with.
            return (Pool<T>) pool;
        }

    }
}
