/*
 * Lists the hero states, with -1 reserved as Invalid.
 */
using UnityEngine;

namespace ValroVo.SceneObj
{
    /// <summary>
    /// 角色状态
    /// </summary>
    public enum EHeroState
    {
        Invalid = -1,
        Stand,
        Attack,
        Shoot,
        Kill,
        Death,
    }
}
