/*
 * Adds boss behaviour on top of SceneEnemy. InitEnemyInfo copies the configured stage HP values,
 * finds the SkeletonGraphic under SpineNode, and registers OnAnimationComplete on its animation
 * state. It then resets the boss to invincible and without thorns. Subclasses override
 * OnAnimationComplete and MoveToAttackPosition, drive animations through PlayAnimation, and toggle
 * the two state flags through the public methods.
 */
using System.Collections.Generic;
using ValroVo.Timer;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using AnimationState = Spine.AnimationState;

namespace ValroVo.SceneObj
{
    public abstract class SceneBoss : SceneEnemy
    {
        /// <summary>
        /// Must be set in the Inspector and carry the SkeletonGraphic that InitEnemyInfo looks up.
        /// </summary>
        [SerializeField] 
        protected Transform SpineNode;
        
        protected  SkeletonGraphic mAnimation;

        protected bool mInvincible;
        protected bool mThorns;
        
        /// <summary>
        /// Refilled from config.stageHp on every InitEnemyInfo call.
        /// </summary>
        protected readonly List<float> mStageHps = new List<float>();
        public bool Thorns => mThorns;

        public override void InitEnemyInfo(int enemyId, Vector2 position, AutoConfig.o_config_monster config)
        {
            base.InitEnemyInfo(enemyId, position, config);
            
            // Cleared first so a reused boss does not add a second copy of the stage values to the
            // old ones.
            mStageHps.Clear();
            for (int i = 0; i < config.stageHp.Count; i++)
            {
                mStageHps.Add(config.stageHp[i]);
            }
            mAnimation = SpineNode.GetComponent<SkeletonGraphic>();
            if (!mAnimation)
            {
                Debug.LogErrorFormat("{0}:OnInit. SkeletonAnimation Is Null!", GetType().Name);
            }
            else
            {
                // Removed first so a pooled reuse on the same skeleton keeps a single handler.
                mAnimation.AnimationState.Complete -= OnAnimationComplete;
                mAnimation.AnimationState.Complete += OnAnimationComplete;
            }
            // Every init leaves the boss invincible; it stays so until CancelInvincibleState is
            // called.
            ResumeInvincibleState();
            CancelThornsState();
        }

        protected virtual void OnAnimationComplete(TrackEntry trackEntry)
        {
        }

        /// <summary>
        /// Does nothing when no SkeletonGraphic was found; otherwise it replaces whatever is
        /// playing on track 0.
        /// </summary>
        public  void PlayAnimation(string aniName, bool loop = false)
        {
            if (mAnimation)
            {
                mAnimation.AnimationState.SetAnimation(0, aniName, loop);
            }
        }

        /// <summary>
        /// Runs callback once when the BossAppear timer with delay 2000 fires; a null callback is
        /// skipped.
        /// </summary>
        public void Appear(UnityAction callback)
        {
            TimerManager.Once(eTimerName.BossAppear, 2000, true, (args) =>
            {
                callback?.Invoke();
            });
        }

        public virtual void MoveToAttackPosition()
        {
            
        }

        public void CancelInvincibleState()
        {
            mInvincible = false;
        }

        public void ResumeInvincibleState()
        {
            mInvincible = true;
        }
        
        public void CancelThornsState()
        {
            mThorns = false;
        }
        public void ResumeThornsState()
        {
            mThorns = true;
        }
    }
}
