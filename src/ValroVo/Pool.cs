/*
 * Keeps reusable objects of one type, each with an integer id, in two maps: one from id to object
 * and one from id to an idle flag. RentObject hands out the first idle entry or creates a new one,
 * and GiveBackObject marks it idle again. Sizes come from PoolConfig.PoolInfo for the pool's type:
 * InitNum objects are made up front, or one per OnUpdate tick when delayed creation is on. When
 * idle objects exceed MaxFreeNum, checked every CheckTime of update time or on a give-back when
 * CheckTime is not positive, idle objects are destroyed until half of MaxFreeNum is idle or only
 * InitNum objects remain.
 */
using System.Collections.Generic;
using UnityEngine;


namespace ValroVo
{
    /// <summary>
    /// 池   2017-11-22 10:25
    /// </summary>
    public class Pool<T> : IPool where T : PoolObject, new()
    {
        private readonly EPoolType mPoolType;

        //对象总数
        private int mObjectCurCount;
        /// <summary>
        /// Next id to assign. It only grows, so ids of destroyed objects are never reused.
        /// </summary>
        private int mMaxObjId;

        //空闲key数
        private int mIdleKeyCurCount;
        //保留的对象数
        private int mRetainThreshold;
        //保存的个数
        private int mShrinkThreshold;
        //检查时间
        private int mShrinkCheckTime;

        //延迟创建
        private bool mDelayCreateFlag;

        private bool mInited;
        private int mNextShrinkInterval;


        private readonly Dictionary<int, T> mPoolObjectMap = new Dictionary<int, T>();

        /// <summary>
        /// True means idle and rentable, false means rented out; every pooled object has an entry.
        /// </summary>
        private readonly Dictionary<int, bool> mIdleKeyMap = new Dictionary<int, bool>();


        public Pool(EPoolType type, bool delayCreateFlag = false)
        {
            mPoolType = type;
            mDelayCreateFlag = delayCreateFlag;
            
            // Init must run first because it sets mRetainThreshold, which InitIdleObjects uses as
            // its count.
            Init();
            InitIdleObjects();
        }

        /// <summary>
        /// 租一个对象
        /// </summary>
        public T RentObject()
        {
            // No object uses -1 as its id, so when no idle entry exists the lookup below fails and
            // a new object is created.
            int poolObjectId = -1;
            foreach (var kV in mIdleKeyMap)
            {
                if (kV.Value)
                {
                    poolObjectId = kV.Key;
                    // Breaking straight after this write stops the enumerator from moving on over
                    // a changed dictionary.
                    mIdleKeyMap[kV.Key] = false;
                    --mIdleKeyCurCount;
                    break;
                }
            }

            T poolObj;
            if (!mPoolObjectMap.TryGetValue(poolObjectId, out poolObj) || poolObj == null)
            {
                // CreateOneObject registers the new object as idle, so it is marked as rented here
                // at once.
                poolObj = CreateOneObject();
                if (poolObj != null)
                {
                    mIdleKeyMap[poolObj.PoolObjectId] = false;
                    --mIdleKeyCurCount;
                }
            }

            return poolObj;
        }

        /// <summary>
        /// 归还对象
        /// </summary>
        public void GiveBackObject(int poolObjectId, bool forceCheck = false)
        {
            bool isValid;
            // Unknown ids and objects that are already idle are ignored, so a double give-back
            // cannot raise mIdleKeyCurCount twice.
            if (!mIdleKeyMap.TryGetValue(poolObjectId, out isValid) || isValid)
                return;

            if (!mPoolObjectMap.ContainsKey(poolObjectId))
                return;

            mIdleKeyMap[poolObjectId] = true;
            ++mIdleKeyCurCount;
            
            // With CheckTime 0 or less there is no timed check, so the check runs on each
            // give-back; forceCheck asks for it in any case.
            if (mShrinkCheckTime <= 0 || forceCheck)
            {
                CheckPool();
            }
        }

        /*
         * 收缩到最小单位
         */
        public void ShrinkToMinPool()
        {
            // Destroys idle objects until only mRetainThreshold remain idle; iterating a copy is
            // needed because DestroyObject removes entries from the map.
            if (mIdleKeyCurCount > mRetainThreshold)
            {
                foreach (var kV in new List<KeyValuePair<int, bool>>(mIdleKeyMap))
                {
                    if (!kV.Value)
                        continue;

                    DestroyObject(kV.Key);

                    if (mIdleKeyCurCount <= mRetainThreshold)
                    {
                        return;
                    }
                }
            }
        }

        public void OnUpdate(long elapseTime)
        {
            DelayInitIdleObjects();

            AutoShrink((int)elapseTime);
        }

        private void Init()
        {
            var item = PoolConfig.PoolInfo[(int) mPoolType];
            mRetainThreshold = item.InitNum;
            mShrinkThreshold = item.MaxFreeNum;
            mShrinkCheckTime = item.CheckTime;
            mNextShrinkInterval = item.CheckTime;
        }

        private void InitIdleObjects()
        {
            if (mInited)
                return;

            // Delayed pools create their objects in DelayInitIdleObjects, one per update tick.
            if (mDelayCreateFlag)
                return;

            for (int i = 0; i < mRetainThreshold; i++)
            {
                CreateOneObject();
            }

            mInited = true;
        }

        private void DelayInitIdleObjects()
        {
            if (mInited)
                return;


            if (mDelayCreateFlag)
            {
                CreateOneObject();
                // Initialisation finishes once the count reaches mRetainThreshold, objects rented
                // meanwhile included. With a threshold of 0, the first tick creates one object.
                if (mObjectCurCount >= mRetainThreshold)
                {
                    mInited = true;
                }
            }
        }

        private T CreateOneObject()
        {
            T poolObj = new T();
            if (poolObj != null)
            {
                poolObj.PoolObjectId = mMaxObjId;
                mPoolObjectMap[mMaxObjId] = poolObj;
                mIdleKeyMap[mMaxObjId] = true;

                ++mMaxObjId;
                ++mObjectCurCount;
                ++mIdleKeyCurCount;

                return poolObj;
            }

            return null;
        }

        private void DestroyObject(int poolObjectId)
        {
            if (!mIdleKeyMap.ContainsKey(poolObjectId))
                return;

            T poolObj;
            if (!mPoolObjectMap.TryGetValue(poolObjectId, out poolObj))
                return;

            // Setting -1 detaches the object, so its old id no longer matches any entry in this
            // pool.
            poolObj.PoolObjectId = -1;
            mPoolObjectMap.Remove(poolObjectId);
            --mObjectCurCount;

            mIdleKeyMap.Remove(poolObjectId);
            --mIdleKeyCurCount;
        }

        /*
         * 自动清除
         */
        protected void AutoShrink(int deltaTime)
        {
            // No timed shrinking happens until initial creation has finished.
            if (!mInited)
                return;

            if (mShrinkCheckTime <= 0)
                return;

            // With CheckTime 1000 and ticks of 16, the check runs on the 63rd tick (1008 elapsed);
            // the reset then drops the extra 8.
            mNextShrinkInterval -= deltaTime;
            if (mNextShrinkInterval <= 0)
            {
                CheckPool();
                mNextShrinkInterval = mShrinkCheckTime;
            }
        }

        /*
         * 检查是否需要收缩
         */
        protected bool CanShrink()
        {
            return mIdleKeyCurCount > mShrinkThreshold;
        }

        /*
         * 收缩
         */
        protected void Shrink()
        {
            int preObjectCount = mObjectCurCount;
            int preIdleKeyCount = mIdleKeyCurCount;
            // With MaxFreeNum 10, shrinking stops once 5 objects are idle.
            int retainShrinkThreshold = mShrinkThreshold >> 1;//收缩到大小的二分之一就停止了 

            // Ids are walked in ascending order, so the oldest idle objects go first; ids already
            // destroyed fail the lookup and are skipped.
            for (int i = 0; i < mMaxObjId; i++)
            {
                bool isValid;
                if (mIdleKeyMap.TryGetValue(i, out isValid))
                {
                    if (!isValid)
                        continue;

                    DestroyObject(i);

                    // Shrinking also stops once the total object count falls to InitNum.
                    if (mIdleKeyCurCount <= retainShrinkThreshold || mObjectCurCount <= mRetainThreshold)
                    {
                        break;
                    }
                }
            }

            Debug.LogFormat("[Pool] Shrink, preObjectCount:{0}, ObjectCurCount:{1}", preObjectCount, mObjectCurCount);
            Debug.LogFormat("[Pool] Shrink, preIdleKeyCount:{0}, IdleKeyCurCount:{1}", preIdleKeyCount, mIdleKeyCurCount);
        }

        private void CheckPool()
        {
            if (CanShrink())
            {
                Shrink();
            }
        }

    }
}
