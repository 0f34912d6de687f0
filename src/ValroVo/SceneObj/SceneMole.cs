using UnityEngine;

namespace ValroVo.SceneObj
{
    /// <summary>
    /// BrownShark's soldier (enemy type Mole): it has no AI, stays where it appears and dies as any
    /// other enemy.
    /// </summary>
    public class SceneMole : SceneEnemy
    {
        /// <summary>
        ///     播放出现动画
        /// </summary>
        public void PlayAnimationAppear()
        {
            if (mAnimator)
            {
                mAnimator.Play("appear", 0, 0);
            }
        }
    }
}
