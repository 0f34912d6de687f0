namespace ValroVo.Timer
{
    /// <summary>
    /// One scheduled callback. exeTime counts frames when useFrame is set, and TimeUtils time units
    /// otherwise.
    /// </summary>
    public class TimerHandler
    {
        /// <summary>
        /// 计时器名字
        /// </summary>
        public eTimerName name;
        
        /// <summary>
        /// 注册唯一ID code*MaxSingleHandlerCount + index(方法名Code的映射数宇)
        /// </summary>
        public uint key;
        
        /// <summary>
        /// 是否循环
        /// </summary>
        public bool repeat;

        /// <summary>
        /// 延迟执行
        /// </summary>
        public uint delay;
        
        /// <summary>
        /// 是否使用帧驱动
        /// </summary>
        public bool useFrame;
        
        /// <summary>
        /// 计时器执行时间(与游戏时间结合)
        /// </summary>
        public double exeTime;
        
        /// <summary>
        /// 回调函数
        /// </summary>
        public delITimerHander method;

        /// <summary>
        /// 回调参数
        /// </summary>
        public object[] args;
        
        /// <summary>
        /// 是否逐次补执行(Repeat模式下)
        /// </summary>
        public bool jumpFrame;

        public TimerHandler()
        {
            name = eTimerName.Invalid;
            key = 0;
            repeat = false;
            delay = 0;
            useFrame = false;
            exeTime = 0;
            method = null;
            jumpFrame = false;
            args = null;
        }

        /// <summary>
        /// 由计时器调用执行，也可以自行调用
        /// </summary>
        /// <param name="isClear"> 是否清理回调(true:清理回调引用 false：不清理回调引用) </param>
        public void Run(bool isClear)
        {
            // A null method means the timer is cancelled or spent. The manager skips such handlers
            // and later recycles them.
            if (method == null)
            {
                return;
            }

            method(args);
            // Repeating timers pass false to keep their callback; one-shot timers pass true so
            // they end after one run.
            if (isClear)
            {
                Clear();
            }
        }

        /// <summary>
        /// 从Handler监视中移除
        /// </summary>
        internal void Clear()
        {
            method = null;
            args = null;
        }
    }
}
