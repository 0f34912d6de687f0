/*
 * Keeps the world node that GameMain sets in Awake, and starts a screen shake by enabling the
 * ShakeWorld component on that node.
 */
using UnityEngine;

namespace ValroVo
{
    /// <summary>
    ///     世界节点管理：画布下的 World 节点，也是战斗节点和特效的父节点
    /// </summary>
    public class WorldManager : Singleton<WorldManager>
    {
        private Transform mWorldNode;

        public Transform WorldNode => mWorldNode;

        public void SetWorldNode(Transform world)
        {
            mWorldNode = world;
        }

        /// <summary>
        ///     震屏：每次启用 ShakeWorld 组件就是一次震动，震动中的请求被忽略
        /// </summary>
        public void ShakeWorld()
        {
            // Before SetWorldNode is called, or after the node is destroyed, the shake is skipped.
            if (!mWorldNode) return;
            var shake = mWorldNode.GetComponent<global::ShakeWorld>();
            if (shake)
            {
                shake.enabled = true;
            }
        }
    }
}
