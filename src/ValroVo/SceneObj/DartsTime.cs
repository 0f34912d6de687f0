/*
 * Plays the Spine "appear" animation once on track 0. When it completes, it runs the one stored
 * callback and switches to the looping "continued" animation.
 */
using UnityEngine;
using ValroVo;
using Spine.Unity;
using UnityEngine.Events;
using Spine;

namespace ValroVo.SceneObj
{
    /// <summary>
    /// 飞镖时间
    /// </summary>
    public class DartsTime : SceneEffect
    {
        [SerializeField]
        private SkeletonGraphic spine;

        private UnityAction mCallback;

        public void Play()
        {
            // If no skeleton is assigned, Play does nothing and the callback is never run.
            if (spine == null)
            {
                return;
            }

            spine.AnimationState.SetAnimation(0, "appear", false).Complete += OnAppearComplete;
        }

        public void AddAppearComplete(UnityAction callback)
        {
            // Replaces any earlier callback, since only one is kept.
            mCallback = callback;
        }

        private void OnAppearComplete(TrackEntry trackEntry)
        {
            mCallback?.Invoke();
            spine.AnimationState.SetAnimation(0, "continued", true);
        }
    }
}
