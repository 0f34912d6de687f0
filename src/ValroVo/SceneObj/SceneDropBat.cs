/*
 * Bat drop used against a dragon skeleton boss. SetBoss must run first; it records the boss and
 * where the boss stands at that moment. PlayDropBatAni then plays the bat "attack" clip and, when
 * it completes, swaps to a looping "dizzy" node and enables collision. Once the hero's position
 * falls inside the item, the item moves linearly to the recorded boss position over 0.3 seconds,
 * stuns the boss and is destroyed.
 */
using DG.Tweening;
using ValroVo.Utils;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace ValroVo.SceneObj
{
    /// <summary>
    ///     蝙蝠掉落物
    /// </summary>
    public class SceneDropBat : SceneItem
    {
        [SerializeField] private Transform SpineNode;
        [SerializeField] private Transform SpineNode1;
        private bool mCanCollision = false;
        private Vector3 mBossPosition;
        private SceneDragonSkeleton mBoss;

        protected override void OnRelease()
        {
        }

        private void Update()
        {
            // Collision stays off until the attack clip's Complete handler turns it on.
            if (!mCanCollision)
            {
                return;
            }

            if (GameMath.IsPointInPolygonHelper(Singleton<FightManager>.Instance.CurrentHero.transform.localPosition
                , transform))
            {
                //id 使用可以再次碰撞标记位，防止一直碰撞
                mCanCollision = false;
                // The target is the position captured in SetBoss, not where the boss is now.
                var tweener = transform.DOLocalMove(mBossPosition, 0.3f);
                tweener.SetEase(Ease.Linear);
                // The boss is stunned and the item destroyed only when the move ends, not on
                // contact.
                tweener.onComplete = () =>
                {
                    //击晕Boss
                    mBoss.EnterDizzyState();
                    Singleton<FightManager>.Instance.DestoryItem(this);
                };
            }
        }

        public void SetBoss(SceneDragonSkeleton boss)
        {
            mBoss = boss;
            // This is a snapshot of the position; later boss movement is not tracked.
            mBossPosition = boss.transform.localPosition;
        }

        public void PlayDropBatAni()
        {
            //播放蝙蝠攻击的动画.播放完毕后，进入打击块状态
            SpineNode.gameObject.SetActive(true);
            var animation = SpineNode.GetComponent<SkeletonGraphic>();
            animation.AnimationState.SetAnimation(0, "attack", false);
            animation.AnimationState.Complete += delegate(TrackEntry trackEntry)
            {
                SpineNode.gameObject.SetActive(false);
                // The second node replaces the first, so only one skeleton is visible at a time.
                SpineNode1.gameObject.SetActive(true);
                SpineNode1.GetComponent<SkeletonGraphic>().AnimationState
                    .SetAnimation(0, "dizzy", true);
                //允许碰撞判断
                mCanCollision = true;
            };
        }
    }
}
