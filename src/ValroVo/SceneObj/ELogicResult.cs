using UnityEngine;

namespace ValroVo.SceneObj
{
    /// <summary>
    /// 状态转移表的结果
    /// </summary>
    public enum ELogicResult
    {
        Invalid = -1,   // 无效
        /// <summary>
        /// Stand is 0, so an unset result reads as Stand, not Invalid.
        /// </summary>
        Stand,
        Run,
    }
}
