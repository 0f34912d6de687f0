/*
 * Explosive barrel that checks every frame whether the current hero has entered its rectangle. On
 * contact it spawns a death effect at its own position, plays the bomb sound, damages the hero and
 * asks FightManager to destroy it. It can also play track-0 Spine animations, keeping at most one
 * completion handler attached.
 */
using System.Collections.Generic;
using ValroVo.Audio;
using ValroVo.Utils;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace ValroVo.SceneObj
{
    /// <summary>
    ///     爆炸桶
    /// </summary>
    public class SceneBoomBarrel : SceneItem
    {
        [SerializeField] private Transform SpineNode;
        private SkeletonGraphic mAnimation;

        private AnimationState.TrackEntryDelegate mCompleteDelegate;

        protected override void OnRelease()
        {
        }

        public override void OnInit()
        {
            // A missing SkeletonGraphic is logged, and PlayAnimation then does nothing.
            mAnimation = SpineNode.GetComponent<SkeletonGraphic>();
            if (!mAnimation)
            {
                Debug.LogErrorFormat("{0}:OnInit. SkeletonAnimation Is Null!", GetType().Name);
            }

            mEntityName = "BoomBarrel";
        }

        private void Update()
        {
            var player = Singleton<FightManager>.Instance.CurrentHero;
            // With no hero there is nothing to hit this frame.
            if (player == null)
            {
                return;
            }

            //检测玩家人物是否碰到爆炸桶
            var rect = gameObject.GetComponent<RectTransform>().rect;
            var position = transform.localPosition;
            // The corners are the rect offset by the barrel's local position, which ignores
            // rotation and scale. Example: a 100x100 rect with a centred pivot at (50, 20) spans
            // from (0, -30) to (100, 70).
            var vertices = new List<Vector2>
            {
                new Vector2(rect.xMin + position.x, rect.yMin + position.y)
                , new Vector2(rect.xMin + position.x, rect.yMax + position.y)
                , new Vector2(rect.xMax + position.x, rect.yMax + position.y)
                , new Vector2(rect.xMax + position.x, rect.yMin + position.y)
            };

            // Only the hero's pivot point is tested, not its whole area. Both positions must share
            // the same parent space.
            if (GameMath.IsPointInPolygon(player.transform.localPosition, vertices))
            {
                Singleton<EffectManager>.Instance.PlayEffect(EEffectName.EffectDead).transform.localPosition =
                    transform.localPosition;
                Singleton<AudioManager>.Instance.PlaySound(ESoundName.Bomb);
                // The hit is applied before DestoryItem, while the barrel is still valid.
                player.BeAttacked(this);
                Singleton<FightManager>.Instance.DestoryItem(this);
            }
        }

        public void PlayAnimation(string aniName, bool loop = false,
            AnimationState.TrackEntryDelegate playEndCallback = null)
        {
            if (mAnimation)
            {
                mAnimation.AnimationState.SetAnimation(0, aniName, loop);
                if (mCompleteDelegate != null)
                {
                    // Detaching the old handler stops an earlier callback from firing again when a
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
