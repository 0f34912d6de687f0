/*
 * Enemy fireball item with two optional child effects. PlayEffectFire starts the flight effect.
 * PlayEffectBomb stops the flight effect and starts the explosion. Each step is skipped when its
 * effect is not assigned in the inspector.
 */
using UnityEngine;

namespace ValroVo.SceneObj
{
    /// <summary>
    ///     敌人吐出的火球
    /// </summary>
    public class SceneFire : SceneItem
    {
        [SerializeField] private SceneEffect effectFire;
        [SerializeField] private SceneEffect effectBomb;

        protected override void OnRelease()
        {

        }

        public void PlayEffectFire()
        {
            if (effectFire)
            {
                effectFire.PlayEffect();
            }
        }

        public void PlayEffectBomb()
        {
            // The flight effect is hidden first so it does not overlap the explosion.
            if (effectFire)
            {
                effectFire.StopEffect();
            }

            if (effectBomb)
            {
                effectBomb.PlayEffect();
            }
        }
    }
}
