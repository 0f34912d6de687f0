/*
 * Names the pool kinds and declares IPool, whose single OnUpdate member takes an elapsed time.
 */
using ValroVo.Animation;
using UnityEngine;

namespace ValroVo
{
    public enum EPoolType
    {
        Invalid = -1,           //无效

        FrameAnimation,         //帧动画   

        Count,                  //长度
    }

    public interface IPool
    {
        void OnUpdate(long elapseTime);
    }
}
