using System.Collections.Generic;

namespace ValroVo.Timer
{
    /// <summary>
    /// Runs callbacks on the next frame through a one-frame FrameLoop. At most one pending entry
    /// exists per delegate.
    /// </summary>
    public class LaterManager:Singleton<LaterManager>
    {
        private List<LaterHandler> mLaters;
        private Dictionary<delITimerHander, uint> mHandlerKeyMap;
        private Dictionary<uint, LaterHandler> mHandlerMap;
        private Stack<LaterHandler> mPool;
        private uint mMid;
        
        /// <summary>
        /// Registers with TimerManager, so TimerManager.OnStart must have run first.
        /// </summary>
        public void OnStart()
        {
            mLaters = new List<LaterHandler>();
            mHandlerKeyMap = new Dictionary<delITimerHander, uint>();
            mHandlerMap = new Dictionary<uint, LaterHandler>();
            mPool = new Stack<LaterHandler>();
            TimerManager.FrameLoop(eTimerName.CallLater, 1, OnUpdate);
        }

        /// <summary>
        /// 一帧之后调用
        /// </summary>
        /// <param name="method"></param>
        /// <param name="args"></param>
        public void CallLater(delITimerHander method, object[] args = null)
        {
            // A repeat request for a pending callback is ignored, and the first request's args are
            // kept.
            var handler = GetHandler(method);
            if (handler != null)
            {
                return;
            }

            // Handlers come back to the pool after each update, so they are reused rather than
            // reallocated.
            handler = mPool.Count > 0 ? mPool.Pop() : new LaterHandler();
            handler.method = method;
            handler.args = args;
            AddHandler(handler);
        }
        
        /// <summary>
        /// 尝试立刻执行,并从队列中移除CallLater
        /// </summary>
        /// <param name="method"></param>
        public void RunCallLater(delITimerHander method)
        {
            // Runs now and removes the entry from the lookup. The entry stays in mLaters but is
            // cleared, so OnUpdate skips calling it and just pools it.
            var hander = GetHandler(method);
            if (hander != null && hander.method != null)
            {
                if (mHandlerMap.ContainsKey(hander.key))
                {
                    mHandlerMap.Remove(hander.key);
                }
                hander.Run();
                hander.Clear();
            }
        }

        /// <summary>
        /// 实际的驱动函数
        /// </summary>
        /// <param name="param"></param>
        private void OnUpdate(object[] param)
        {
            // Every queued entry runs at most once and goes back to the pool. The list is emptied
            // first, so an entry queued by a callback runs on the next update.
            var laters = mLaters.ToArray();
            mLaters.Clear();
            foreach (var handler in laters)
            {
                //将handler从监视字典中移除
                if (mHandlerMap.ContainsKey(handler.key))
                {
                    mHandlerMap.Remove(handler.key);
                }
                if (handler.method != null)
                {
                    handler.Run();
                    handler.Clear();
                }
                mPool.Push(handler);
            }
        }

        private LaterHandler GetHandler(delITimerHander method)
        {
            // Looks up by delegate, then checks that the key is still pending.
            if (!mHandlerKeyMap.TryGetValue(method, out var key))
                return null;
            if (!mHandlerMap.ContainsKey(key))
                return null;
            return mHandlerMap[key];
        }

        private void AddHandler(LaterHandler handler)
        {
            if (!mHandlerKeyMap.TryGetValue(handler.method, out var key))
            {
                // Keys are issued once per delegate and reused for every later request with an
                // equal delegate.
                key = ++mMid;
                mHandlerKeyMap.Add(handler.method, key);
            }
            handler.key = key;
            mHandlerMap[handler.key] = handler;
            mLaters.Add(handler);
        }
    }
}
