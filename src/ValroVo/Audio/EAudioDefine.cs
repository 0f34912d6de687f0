namespace ValroVo.Audio
{
    /// <summary>
    /// 音增名称
    /// </summary>
    public enum ESoundName
    {
        /// <summary>
        /// Invalid is -1 so ThemeSlide is 0; inserting a member renumbers every later sound.
        /// </summary>
        Invalid = -1,       //无效

        ThemeSlide,

        QteCountdown,       //QTE倒计时

        MonsterBeattack,    //怪物受击

        SummonCircle,       //召唤阵

        SoulCoin,           //灵魂币

        ClickButton,        //点击按钮

        ClickButtonOther,   //点击其他类型的按钮

        SettleSucCoinIncrease,   //结算界面金币增加
        SettleSucCoin,           //结算界面点击领取

        MonsterWalk,

        DropBat,
        DonkeyBomb,
        DonkeyFall,

        CloseDoor,
        OpenDoor,
        ClickDialogBg,

        ThrowDarts,
        SettlementDarts,
        Roll,
        Knife,
        Bomb,
        RoleSlide,

    }

    /// <summary>
    /// 音乐名称
    /// </summary>
    public enum EMusicName
    {
        Invalid = -1,       //无效

        /// <summary>
        /// Bgm0 is 0 and Bgm1 is 1; only Invalid is negative.
        /// </summary>
        Bgm0,
        Bgm1
    }
}
