using UnityEngine;

namespace ValroVo
{
    /// <summary>
    /// 界面资源加载：没有 AssetBundle，和 LoadHelper 读同一个 Resources 目录
    /// </summary>
    public static class AssetBundleMgr
    {
        /// <summary>
        ///     加载资源，找不到返回 null
        /// </summary>
        public static T LoadRes<T>(string dir, string name) where T : Object
        {
            return Resources.Load<T>(dir + "/" + name);
        }
    }
}
