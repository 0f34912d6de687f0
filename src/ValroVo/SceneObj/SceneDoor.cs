/*
 * Door item that pairs a Spine animation with particle effects. Opening plays the open-door sound,
 * the "kaimen" clip and its effect; closing does the same with "guanmen"; idle loops "idle" with
 * its effect. All three go through PlayAnimation, which sets track 0 and keeps at most one
 * completion callback attached. A caller's open or close callback is therefore detached as soon as
 * another clip starts.
 */
using ValroVo.Audio;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace ValroVo.SceneObj
{
    /// <summary>
    ///     大门
    /// </summary>
    public class SceneDoor : SceneItem
    {
        [SerializeField] private Transform SpineNode;
        [SerializeField] private SceneEffect effectKaimen;
        [SerializeField] private SceneEffect effectIdle;
        [SerializeField] private SceneEffect effectGuanmen;
        private SkeletonGraphic mAnimation;

        private AnimationState.TrackEntryDelegate mCompleteDelegate;

        protected override void OnRelease()
        {
        }

        public override void OnInit()
        {
            // The base call clears the destroyed flag before the Spine lookup.
            base.OnInit();
            mAnimation = SpineNode.GetComponent<SkeletonGraphic>();
            if (!mAnimation)
            {
                Debug.LogErrorFormat("{0}:OnInit. SkeletonAnimation Is Null!", GetType().Name);
            }

            mEntityName = "SceneDoor";
        }

        /// <summary>
        /// The callback runs on Spine's Complete event for this non-looping clip, that is, when it
        /// finishes.
        /// </summary>
        public void PlayAnimationKaimen(AnimationState.TrackEntryDelegate playEndCallback = null)
        {
            Singleton<AudioManager>.Instance.PlaySound(ESoundName.OpenDoor);
            PlayAnimation("kaimen", false, playEndCallback);
            effectKaimen.PlayEffect();
        }

        /// <summary>
        /// Idle loops until the next open or close (PlayAnimation defaults loop to false).
        /// </summary>
        public void PlayAnimationIdle()
        {
            PlayAnimation("idle", true);
            effectIdle.PlayEffect();
        }

        /// <summary>
        /// Mirrors opening, with the close sound, the "guanmen" clip and its own effect.
        /// </summary>
        public void PlayAnimationGuanmen(AnimationState.TrackEntryDelegate playEndCallback = null)
        {
            Singleton<AudioManager>.Instance.PlaySound(ESoundName.CloseDoor);
            PlayAnimation("guanmen", false, playEndCallback);
            effectGuanmen.PlayEffect();
        }

        public void PlayAnimation(string aniName, bool loop = false,
            AnimationState.TrackEntryDelegate playEndCallback = null)
        {
            if (mAnimation)
            {
                mAnimation.AnimationState.SetAnimation(0, aniName, loop);
                if (mCompleteDelegate != null)
                {
                    // Removing the previous handler first keeps an old callback from firing when a
                    // later clip completes.
                    mAnimation.AnimationState.Complete -= mCompleteDelegate;
                }

                if (playEndCallback != null)
                {
                    mAnimation.AnimationState.Complete += playEndCallback;
                }

                mCompleteDelegate = playEndCallback;
            }
        }
    }
}
