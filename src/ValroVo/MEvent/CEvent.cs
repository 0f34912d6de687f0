/*
 * Defines the event ids and the handler signature for the event system.
 */
using ValroVo.Utils;
using UnityEngine;

namespace ValroVo.MEvent
{
    /// <summary>
    /// Handlers get their arguments untyped, so each handler must cast them by position.
    /// </summary>
    public delegate void EventFunc(params object[] args);

    public enum eEventType
    {
        Invalid = -1,

        ///UI
        UIOpen = 0,
        UIClose,

        ///Game
        GamePause,
        GameResume,
        GameEnd,

        ///UI
        ShakeCamera,

        ///Enemy
        EnemyDie,
        EnemyDieAndClear,
        EnemyAllDie,
        WaveChange,
        ClearScreenEnemy,
        BossHpChange,

        ///Player
        PlayerBeattack,
        PlayerHpChange,
        PlayerDead,

        ///Pickup
        SoulCoinChange,
        MoonCoinChange,

        ///Feedback
        FbSoulCoinChange,
        FbMultiKill,
        FbPerfectKill,

        /// <summary>
        /// From UIOpen = 0 on, Count is 20, which equals the number of real event types.
        /// </summary>
        Count,
    };
}
