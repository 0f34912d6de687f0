/*
 * Declares shared game enums for scene object kinds, game and QTE results, and effect names. Most
 * of them reserve -1 as Invalid so that real members start at 0. ESceneBaseType differs: it starts
 * at Unknown = 0, so its real kinds run 1 to 3.
 */
namespace ValroVo
{
    /// <summary>
    /// 场景基本物体标志
    /// </summary>
    public enum ESceneBaseType
    {
        Unknown = 0,

        Role,           //玩家角色

        MainRole,       //游戏中主控角色

        Enemy,          //敌人

        /// <summary>
        /// With Unknown taking 0, Count is 4, which is one more than the number of real kinds.
        /// </summary>
        Count,          //长度
    };

    /// <summary>
    /// 结果
    /// </summary>
    public enum EGameResult
    {
        Invalid = -1,
        Success,
        Fail,
    }

    /// <summary>
    /// Has the same -1, 0, 1 layout as EGameResult, so the two can be mapped by integer value.
    /// </summary>
    public enum EQteResult
    {
        Invalid = -1,
        Success,
        Fail,
    }

    /// <summary>
    /// 技能消息实体类型
    /// </summary>
    public enum EEffectName
    {
        Invalid = -1,   // 无效
        PlayerBeattack,
        SummonCircle,
        SummonProgress,
        SummonCircleSmall,
        SoulCoin,//灵魂币
        MoonCoin,//月亮币  
        DartsTime,
        Flower,
        Leaf,
        LeafLong,
        Alga,
        Stone,
        BulletTime,
        ClickGround,
        MonsterHit,
        EffectDead,
    }
}
