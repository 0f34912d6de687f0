/*
 * Creates effects by loading a prefab named after an EEffectName member and instantiating it under
 * the world node. Every created effect is also kept in a list, so ClearAll can destroy the ones
 * still alive, as when play ends. Effects are not pooled, so each play makes a new object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ValroVo
{
    /// <summary>
    ///     特效管理器：特效放在战斗节点下，不使用对象池
    /// </summary>
    public class EffectManager : Singleton<EffectManager>
    {
        private readonly List<GameObject> mEffects = new List<GameObject>();

        /// <summary>
        ///     播放特效：加载 Prefabs/Effect 下同名的预制体，挂到战斗节点下
        /// </summary>
        public GameObject PlayEffect(EEffectName name)
        {
            // The path is the effect directory plus the enum member's name, so each EEffectName
            // needs a prefab with exactly that name.
            if (!LoadHelper.LoadRes(Global.EffectScreenDirPath, Enum.GetName(typeof(EEffectName), name),
                out GameObject prefab))
            {
                Debug.LogErrorFormat("{0}:PlayEffect. effect not found:{1}", GetType().Name, name);
                return null;
            }

            var effect = Object.Instantiate(prefab);
            effect.transform.SetParent(Singleton<WorldManager>.Instance.WorldNode, false);
            mEffects.Add(effect);
            return effect;
        }

        /// <summary>
        ///     删除特效；可为 null、已删除或不是这里创建的
        /// </summary>
        public void DestoryEffect(GameObject go)
        {
            mEffects.Remove(go);
            if (go)
            {
                Object.Destroy(go);
            }
        }

        /// <summary>
        ///     删除所有特效
        /// </summary>
        public void ClearAll()
        {
            // Entries destroyed elsewhere stay in the list until this point; Unity's null test
            // skips them here.
            foreach (var effect in mEffects)
            {
                if (effect)
                {
                    Object.Destroy(effect);
                }
            }
            mEffects.Clear();
        }
    }
}
