/*
 * Describes the boss attack layout: the boss position, bomb drop points, and summon groups of
 * typed positions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ValroVo.SceneObj
{
    /// <summary>
    /// The lists are references, so copies of this struct share the same lists.
    /// </summary>
    public struct BossBrownSharkAttackMode
    {
        // 触手落下位置
        public Vector3 bossPosition;
        // 炸弹落下位置
        public List<Vector3> bombPositions;
        // 三个BOSS召唤位置
        public List<List<BSCallInfo>> positions;
    }

    public struct BSCallInfo
    {
        public BSCallInfoType type;
        public Vector3 position;
    }

    public enum BSCallInfoType
    {
        Invalid = -1,   // 无效
        Soldier,        // 小兵
        Bomb,           // 地雷
    }
}
