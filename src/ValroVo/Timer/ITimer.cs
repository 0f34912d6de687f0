/*
 * Declares the timer callback type and the enum of named timer ids. Ids are implicit from Main =
 * 0, so each name's integer depends on its place in the list.
 */
using UnityEngine;

namespace ValroVo.Timer
{
    /// <summary>
    /// The parameter defaults to null, so a handler that is called with no argument receives null
    /// rather than an empty array. Handlers must check for null before they index into it.
    /// </summary>
    public delegate void delITimerHander(object[] param = null);

    /// <summary>
    ///   <para>定时器枚举ID</para>
    /// </summary>
    public enum eTimerName
    {
        Invalid = -1,
        Main,
        CallLater,
        GamePauseOnce,
        EnemyDeathOver,
        FrameAnimation,
        EnemyAI,
        SummonCreateHero,
        HeroAttackAniOver,
        PlayerMoveResume,
        PlayKillAni,
        AttackBombDelay,
        BeAttackTouchLimit,
        KillSound,
        PlayerInvincibleCancel,

        QteGameCountdown,
        QteNumViewDelayShow,
        QteSprTitleUp,

        GuideDialogClose,
        LevelSelectResetPosition,

        FbKillNumDisappear,

        PopupDialogCoinEffect,

        FindMonsterDialogClose,
        SettlementDialogOpen,

        TrialRoleTimer,

        BossAppear,
        BossDonkeyPrepareAttack,
        BossDonkeyAttack,
        BossDonkeyDizzy,
        BossDragonDropBatBomb,
        BossDragonDropBat,
        BossDragonDropBatClear,
        BossDragonSpittingFire,
        BossDragonDizzy,
        BossDragonResumeThorns,
        BossBrownSharkDelayCastSkill,
        BossBrownSharkTrackPlayer,
        BossBrownSharkCheckPlayer,
        BossBrownSharkCheckBomb,
        BossBrownSharkDizzy,
        BatBombPlayAnimation,
        MoleAppear,
        MonsterAppear,
        MonsterSummonCircle,
        MonsterSummonProgress,
        GuideEnemySlow,
        GuideClearMonster,
        GuideBossDonkeyAppear,
        GuideBossDonkeyJump,

        CreateEnemy,

        PlayerBeattackOver,

        GrassShake,

        EffectFalling,

        /// <summary>
        /// Main = 0 through EffectFalling = 51 gives Count = 52, one past the last real id. A new
        /// id added before Count raises that value and keeps Count equal to the number of real ids.
        /// Inserting an id mid-list instead changes the number of every id after it.
        /// </summary>
        Count,
    };
}
