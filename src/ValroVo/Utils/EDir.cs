using UnityEngine;

namespace ValroVo.Utils
{
    /// <summary>
    /// 方向
    /// </summary>
    public enum EDir
    {
        Invalid = -1,       //无效值
        /// <summary>
        /// Right, Up, Left, Down step counterclockwise by quarter turns, starting from Right at 0.
        /// </summary>
        Right,      //向右
        Up,         //向上
        Left,       //向左
        Down,       //向下
        Count
    };
}
