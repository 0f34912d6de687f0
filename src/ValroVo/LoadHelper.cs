using UnityEngine;

namespace ValroVo
{
    /// <summary>
    /// 资源加载：所有资源都在 Resources 目录下，路径为 dir + "/" + name
    /// </summary>
    public static class LoadHelper
    {
        /// <summary>
        ///     加载单个资源
        /// </summary>
        /// <param name="dir">目录（Global 中的路径，不带结尾斜杠）</param>
        /// <param name="name">资源名</param>
        /// <param name="res">加载到的资源，找不到为 null</param>
        /// <returns>是否找到</returns>
        public static bool LoadRes<T>(string dir, string name, out T res) where T : Object
        {
            res = Resources.Load<T>(dir + "/" + name);
            return res != null;
        }

        /// <summary>
        ///     加载目录下的全部资源
        /// </summary>
        /// <param name="dir">目录</param>
        /// <param name="res">加载到的资源，可能为空数组</param>
        /// <returns>是否返回了数组（空数组也算）</returns>
        public static bool LoadResDir<T>(string dir, out T[] res) where T : Object
        {
            res = Resources.LoadAll<T>(dir);
            return res != null;
        }
    }
}
