/*
 * Bat bomb item whose Spine animation starts through TimerManager. PlayAnimation schedules a
 * one-shot BatBombPlayAnimation timer with a value of 200 and the animation arguments. The
 * callback then sets the track-0 animation and swaps which completion handler is attached.
 * OnRelease clears that timer, so a released bomb does not try to animate.
 */
using ValroVo.Timer;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace ValroVo.SceneObj
{
    /// <summary>
    ///     出生就爆炸的爆炸犀牛蝠
    /// </summary>
    public class SceneBatBomb : SceneItem
    {
        [SerializeField] private Transform SpineNode;
        private SkeletonGraphic mAnimation;

        private AnimationState.TrackEntryDelegate mCompleteDelegate;

        protected override void OnRelease()
        {
            TimerManager.Clear(eTimerName.BatBombPlayAnimation, BatBombPlayAnimationCallback);
        }

        public override void OnInit()
        {
            // SpineNode must be assigned in the inspector. A missing SkeletonGraphic only logs an
            // error, and later playback is skipped by the mAnimation check.
            mAnimation = SpineNode.GetComponent<SkeletonGraphic>();
            if (!mAnimation)
            {
                Debug.LogErrorFormat("{0}:OnInit. SkeletonAnimation Is Null!", GetType().Name);
            }

            mEntityName = "BatBomb";
        }

        public void PlayAnimation(string aniName, bool loop = false,
            AnimationState.TrackEntryDelegate playEndCallback = null)
        {
            // The trailing arguments become the callback's params array in this order: name, loop
            // flag, end callback.
            TimerManager.Once(eTimerName.BatBombPlayAnimation, 200, false, BatBombPlayAnimationCallback, aniName, loop,
                playEndCallback);
        }

        private void BatBombPlayAnimationCallback(params object[] param)
        {
            // These casts depend on the argument order passed in PlayAnimation.
            var aniName = (string)param[0];
            var loop = (bool)param[1];
            var playEndCallback = (AnimationState.TrackEntryDelegate)param[2];
            if (mAnimation)
            {
                mAnimation.AnimationState.SetAnimation(0, aniName, loop);
                // At most one completion handler stays attached: the previous one is removed
                // before the new one is added, and a null callback leaves none.
                if (mCompleteDelegate != null)
                {
                    mAnimation.AnimationState.Complete -= mCompleteDelegate;
                }

                if (playEndCallback != null)
                {
                    mAnimation.AnimationState.Complete += playEndCallback;
                }

                // The handler is remembered so the next call can detach it.
                mCompleteDelegate = playEndCallback;
            }
        }
    }
}
