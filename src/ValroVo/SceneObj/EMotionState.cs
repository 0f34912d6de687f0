using UnityEngine;

namespace ValroVo.SceneObj
{
    /// <summary>
    /// 运动状态, 暂时未用
    /// </summary>
    public enum EMotionState
    {
        Invalid = -1,   // 无效
        /// <summary>
        /// Run is 0, so an unset field reads as Run, not Invalid.
        /// </summary>
        Run,
        Undergroud,     //地表或空中
    }
}
