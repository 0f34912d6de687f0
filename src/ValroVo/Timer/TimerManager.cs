/*
 * Schedules callbacks by accumulated time or by frame count. OnStart builds every table and must
 * run before any timer is created or updated. OnUpdate, called once per frame, advances a scaled
 * frame counter and clock, then runs each due handler from a snapshot of the list. The static
 * helpers go through Create, which keys each handler by timer name and a per-delegate index so the
 * pair can be rescheduled or cleared. Finished or cleared handlers keep their list slot with a
 * null method until ClearHandlers pools them.
 */
using System;
using System.Collections.Generic;
using ValroVo.Utils;

namespace ValroVo.Timer
{
    public class TimerManager : Singleton<TimerManager>
    {
        /// <summary>
        /// Time缩放值
        /// </summary>
        private int mScale;
        
        /// <summary>
        /// 帧数
        /// </summary>
        private int mFrame;
        
        /// <summary>
        /// 时间增量
        /// </summary>
        private long mDelta;

        /// <summary>
        /// 累计总时间
        /// </summary>
        private long mCurTime;

        /// <summary>
        /// 真实时间上一帧时间
        /// </summary>
        private long mLastTime;

        /// <summary>
        /// 方法为索引的Handler搜索
        /// </summary>
        private Dictionary<uint, TimerHandler> mHandlerMap;

        /// <summary>
        /// 监测中的Hander
        /// </summary>
        private List<TimerHandler> mHandlerList;

        /// <summary>
        /// Handler回收池
        /// </summary>
        private Stack<TimerHandler> mPool;

        /// <summary>
        /// TimerHander方法索引的映射
        /// </summary>
        private Dictionary<int, uint> mHandleIndexMap;

        /// <summary>
        /// 单个Handler最大数量
        /// </summary>
        private readonly uint MaxSingleHandlerCount = 100000;
        
        /// <summary>
        /// TimerHandler索引ID
        /// </summary>
        private uint mMid;

        /// <summary>
        /// 初始化
        /// </summary>
        public void OnStart()
        {
            mScale = 1;
            mFrame = 0;
            mDelta = 0;
            mHandlerMap = new Dictionary<uint, TimerHandler>();
            mHandlerList = new List<TimerHandler>();
            // Both clocks start at now, so the first OnUpdate adds only the time passed since
            // OnStart.
            mCurTime = TimeUtils.Now;
            mLastTime = TimeUtils.Now;
            mPool = new Stack<TimerHandler>();
            mHandleIndexMap = new Dictionary<int, uint>();
            // AddHandler pre-increments this, so method indices start at 1 and every key is at
            // least 1; the key 0 given to cleared handlers matches no entry.
            mMid = 0;
        }

        /// <summary>
        /// 系统驱动
        /// </summary>
        public void OnUpdate()
        {
            // Pause sets the scale to 0, not below, so Pause never reaches this branch; at 0 the
            // code below still runs but adds nothing to the frame count or clock.
            if (mScale < 0)
            {
                mLastTime = TimeUtils.Now;
                return;
            }
            mFrame += mScale;
            var curFrame = mFrame;
            var nowTime = TimeUtils.Now;
            // Delta is the wall time since the last update in TimeUtils.Now units, times the
            // scale; mLastTime is refreshed even at scale 0, so paused time is never added later.
            mDelta = (nowTime - mLastTime) * mScale;
            mLastTime = nowTime;
            mCurTime += mDelta;
            var currTime = mCurTime;
            uint nums = 0;
            // Handlers created by callbacks during this pass go to the live list, not this copy,
            // so they are first checked next update.
            var handlerList = mHandlerList.ToArray();
            foreach (var handler in handlerList)
            {
                if (handler.method != null)
                {
                    var t = handler.useFrame ? curFrame : currTime;
                    // Strictly greater: a FrameLoop with delay 5 created at frame 0 gets exeTime 5
                    // and first runs on frame 6, then on 11, 16 and so on.
                    if (t > handler.exeTime)
                    {
                        if (handler.repeat)
                        {
                            if (handler.jumpFrame)
                            {
                                // Catch-up mode runs once per missed interval: delay 100, exeTime
                                // 100 and t 350 give three runs as exeTime moves to 200, 300 and
                                // 400. If a callback clears its timer, Run returns early for the
                                // rest.
                                while (t > handler.exeTime)
                                {
                                    handler.exeTime += handler.delay;
                                    handler.Run(false);
                                }
                            }
                            else
                            {
                                // Default mode runs once, then skips missed intervals: with the
                                // same numbers exeTime becomes 200, then 200 + ceil(150 / 100) *
                                // 100 = 400, after one run.
                                handler.exeTime += handler.delay;
                                handler.Run(false);
                                if (t > handler.exeTime)
                                {
                                    handler.exeTime += Math.Ceiling((t - handler.exeTime) / handler.delay) * handler.delay;
                                }
                            }
                        }
                        else
                        {
                            // Run(true) nulls the method, so a one-shot handler counts as dead
                            // from the next update until ClearHandlers recycles it.
                            handler.Run(true);
                        }
                    }
                }
                else
                {
                    nums++;
                }
            }

            // Purges when over 30 dead handlers were seen or the frame count is a multiple of 200;
            // at scale 0 that count stays put, so it can purge on every paused update.
            if (nums > 30 || (curFrame % 200 == 0))
            {
                ClearHandlers();
            }
        }
         
        #region TimerManagerFunc

        /// <summary>
        /// 定时器执行一次
        /// </summary>
        /// <param name="timerName"></param>
        /// 注册名
        /// <param name="delay"></param>
        /// 执行间隔
        /// <param name="coverBefore"></param>
        /// 是否覆盖之前计时器注册 true：覆盖 false：不覆盖
        /// <param name="method"></param>
        /// 方法
        /// <param name="args"></param>
        /// 方法参数
        public static void Once(eTimerName timerName,uint delay,bool coverBefore = true,delITimerHander method = null,
            params object[] args)
        {
            // Delay is measured in TimeUtils.Now units against the accumulated clock.
            Singleton<TimerManager>.Instance.Create(timerName, false, false, delay, method, args, coverBefore, false);
        }
        
        /// <summary>
        /// 定时器循环执行
        /// </summary>
        /// <param name="timerName"></param>
        /// 注册名
        /// <param name="delay"></param>
        /// 执行间隔
        /// <param name="method"></param>
        /// 方法
        /// <param name="args"> 方法参数 </param>
        /// <param name="coverBefore">
        /// 是否覆盖之前计时器注册
        /// true：覆盖 false：不覆盖
        /// </param>
        /// <param name="jumpFrame"> 是否使用跳帧模式 </param>
        public static void Loop(eTimerName timerName, uint delay, delITimerHander method, 
            object[] args = null, bool coverBefore = true, bool jumpFrame = false)
        {
            Singleton<TimerManager>.Instance.Create(timerName, false, true, delay, method, args, coverBefore, jumpFrame);
        }

        /// <summary>
        /// 帧计时器，指定帧数后执行计时器
        /// </summary>
        /// <param name="timerName"></param>
        /// <param name="delay"> 指定帧数 </param>
        /// <param name="coverBefore"></param>
        /// <param name="method"></param>
        /// <param name="args"></param>
        public static void FrameOnce(eTimerName timerName, uint delay, bool coverBefore = true, 
            delITimerHander method = null, params object[] args)
        {
            Singleton<TimerManager>.Instance.Create(timerName, true, false, delay, method, args, coverBefore, false);
        }
        
        /// <summary>
        /// 帧计时器，以指定帧数为间隔循环执行
        /// </summary>
        /// <param name="timerName"></param>
        /// <param name="delay"></param>
        /// <param name="method"></param>
        /// <param name="args"></param>
        /// <param name="coverBefore"></param>
        public static void FrameLoop(eTimerName timerName, uint delay, delITimerHander method, 
            object[] args = null, bool coverBefore = true)
        {
            Singleton<TimerManager>.Instance.Create(timerName, true, true, delay, method, args, coverBefore, false);
        }
        
        #endregion
       
        #region TimerManager HandlerFunc
        
        /// <summary>
        /// 添加计时器
        /// </summary>
        /// <param name="timerName"></param>
        /// 计时器名称
        /// <param name="useFrame"></param>
        /// 是否使用帧驱动
        /// <param name="repeat"></param>
        /// 是否循环执行
        /// <param name="delay"></param>
        /// 延迟执行
        /// <param name="method"></param>
        /// <param name="args"></param>
        /// <param name="coverBefore"></param>
        /// <param name="jumpFrame"></param>
        /// <returns></returns>
        private uint Create(eTimerName timerName, bool useFrame, bool repeat, uint delay, 
            delITimerHander method, object[] args, bool coverBefore, bool jumpFrame)
        {
            // A zero delay runs the method right away and returns 0; nothing is registered, and an
            // existing timer for the same name and method is left unchanged.
            if (delay == 0)
            {
                method(args);
                return 0;
            }
        
            //修改用户数据
            TimerHandler timer = null;
            // With coverBefore, an existing handler for this name and method is rescheduled in
            // place and keeps its key. Without it, a second handler is added under the same key:
            // the map then points to the new one, while the old one stays listed and keeps
            // running.
            if (coverBefore)
            {
                timer = GetHandler(timerName, method);
                if (timer != null)
                {
                    timer.name = timerName;
                    timer.repeat = repeat;
                    timer.useFrame = useFrame;
                    timer.delay = delay;
                    timer.method = method;
                    timer.args = args;
                    timer.jumpFrame = jumpFrame;
                    // The due time counts from now; for a timer that is the clock plus the wall
                    // time since the last update. In frame mode at mFrame 40 with delay 5 it is
                    // 45, so the first run comes at frame 46.
                    timer.exeTime = delay + (useFrame ? mFrame : mCurTime + TimeUtils.Now - mLastTime);
                    return timer.key;
                }
            }
            //创建计时器对象
            timer = mPool.Count > 0 ? mPool.Pop() : new TimerHandler();
            if (timer != null)
            {
                timer.name = timerName;
                timer.repeat = repeat;
                timer.delay = delay;
                timer.useFrame = useFrame;
                timer.exeTime = delay + (useFrame ? mFrame : mCurTime + TimeUtils.Now - mLastTime);
                timer.method = method;
                timer.args = args;
                timer.jumpFrame = jumpFrame;
                AddHandler(timerName, timer);
            }

            return timer.key;
        }

        /// <summary>
        /// 获取指定的handler
        /// </summary>
        /// <param name="timerName"></param>
        /// <param name="method"></param>
        /// <returns></returns>
        private TimerHandler GetHandler(eTimerName timerName, delITimerHander method)
        {
            // Delegates are indexed by their hash code, so equal delegates map to the same index,
            // and any two with equal hashes share one.
            if (!mHandleIndexMap.TryGetValue(method.GetHashCode(), out var methodIndex))
            {
                return null;
            }

            // Key is name * 100000 + index: name value 3 and index 7 give 300007. Keys stay
            // distinct per name only while the index is below MaxSingleHandlerCount.
            var key = (uint) timerName * MaxSingleHandlerCount + methodIndex;
            if (!mHandlerMap.ContainsKey(key))
            {
                return null;
            }

            return mHandlerMap[key];
        }

        /// <summary>
        /// 添加TimerHandler
        /// </summary>
        /// <param name="timerName">计时器名称</param>
        /// <param name="handler">计时回调</param>
        private void AddHandler(eTimerName timerName, TimerHandler handler)
        {
            // An index is issued once per hash and never freed; the same method under two timer
            // names gets one index but two keys.
            if (!mHandleIndexMap.TryGetValue(handler.method.GetHashCode(), out var methodIndex))
            {
                //TimerId++
                methodIndex = ++mMid;
                //注册计时器名映射数字
                mHandleIndexMap.Add(handler.method.GetHashCode(), methodIndex);
            }

            handler.key = (uint) timerName * MaxSingleHandlerCount + methodIndex;
            mHandlerMap[handler.key] = handler;
            mHandlerList.Add(handler);
        }

        /// <summary>
        /// 清理TimerHandler
        /// </summary>
        private void ClearHandlers()
        {
            // Rebuilds the list with only live handlers. Dead ones leave mHandlerMap (only while
            // they still own their key) and go back to the pool.
            var handlers = new List<TimerHandler>();
            var originHandlerArr = mHandlerList.ToArray();
            foreach (var timer in originHandlerArr)
            {
                if (timer != null && timer.method != null)
                {
                    handlers.Add(timer);
                }
                else
                {
                    RecoverHandler(timer);
                }
            }
            
            mHandlerList.Clear();
            mHandlerList.AddRange(handlers);
            handlers.Clear();
        }

        /// <summary>
        /// 回收TimerHandler
        /// </summary>
        /// <param name="handler"></param>
        private void RecoverHandler(TimerHandler handler)
        {
            // Removes the map entry only if it still points to this handler, so a newer handler
            // that took over the same key stays reachable.
            if (mHandlerMap.TryGetValue(handler.key, out var live) && live == handler)
            {
                mHandlerMap.Remove(handler.key);
            }

            handler.Clear();
            // Pooled handlers keep their old name, key and timing; Create overwrites them all
            // before reuse.
            mPool.Push(handler);
        }

        #endregion

        #region TimerManagerFunc
        
        /// <summary>
        /// 清理计时器回调
        /// </summary>
        /// <param name="timerName"></param>
        /// <param name="method"></param>
        public static void Clear(eTimerName timerName, delITimerHander method)
        {
            // The handler stays listed with a null method until a later ClearHandlers pools it;
            // its key becomes 0 so that purge leaves the map alone.
            var handler = Singleton<TimerManager>.Instance.GetHandler(timerName, method);
            if (handler != null)
            {
                Singleton<TimerManager>.Instance.mHandlerMap.Remove(handler.key);
                handler.key = 0;
                handler.Clear();
            }
        }
        
        /// <summary>
        /// 清理计时器组
        /// </summary>
        /// <param name="timerName"></param>
        public static void ClearAll(eTimerName timerName)
        {
            var enumerator = Singleton<TimerManager>.Instance.mHandlerList.GetEnumerator();
            while (enumerator.MoveNext())
            {
                // Null entries are skipped. Every listed handler with this name is cleared,
                // including an older one whose key the map now gives to a newer handler.
                if (enumerator.Current is not TimerHandler handler) continue;
                if (handler.name != timerName) continue;
                Singleton<TimerManager>.Instance.mHandlerMap.Remove(handler.key);
                handler.key = 0;
                handler.Clear();
            }
        }

        #endregion

        /// <summary>
        /// 暂停计时，内部实现：缩放为0逻辑时间为0
        /// </summary>
        public static void Pause()
        {
            Singleton<TimerManager>.Instance.mScale = 0;
        }
        
        /// <summary>
        /// 恢复计时，内部实现：缩放恢复1，恢复计时
        /// </summary>
        public static void Resume()
        {
            Singleton<TimerManager>.Instance.mScale = 1;
        }
    }
}
