/*
 * Particle effect entity. PlayEffect activates the object and restarts every assigned particle
 * system from time zero. StopEffect only deactivates the object.
 */
using UnityEngine;

namespace ValroVo.SceneObj
{
    /// <summary>
    ///     场景特效
    /// </summary>
    public class SceneEffect : SceneEntity
    {
        [SerializeField] private ParticleSystem[] effects;

        protected override void OnRelease()
        {
        }

        public void PlayEffect()
        {
            gameObject.SetActive(true);
            foreach (var particleSystem in effects)
            {
                // Simulate(0) resets before Play, so replaying an effect starts it over instead of
                // continuing.
                particleSystem.Simulate(0); // 清除粒子系统内容  
                particleSystem.Play(); //继续播放，能看到开始动画
            }
        }

        public void StopEffect()
        {
            gameObject.SetActive(false);
        }
    }
}
