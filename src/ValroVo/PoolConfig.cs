namespace ValroVo
{
    /// <summary>
    /// 对象池配置项
    /// </summary>
    public struct PoolConfigItem
    {
        public int InitNum;         //保留数量
        public int MaxFreeNum;      //空闲超过该数量时收缩
        public int CheckTime;       //检查间隔(毫秒)，0为不检查
    }

    /// <summary>
    /// 对象池配置，按 (int) EPoolType 索引
    /// </summary>
    public static class PoolConfig
    {
        public static readonly PoolConfigItem[] PoolInfo =
        {
            // FrameAnimation: nothing rents one, so the pool holds no objects and never shrinks.
            new PoolConfigItem { InitNum = 0, MaxFreeNum = 0, CheckTime = 0 },
        };
    }
}
