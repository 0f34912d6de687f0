/*
 * Runs a boss that cycles through jumping, falling, attacking and dizziness, with barrel patterns
 * per stage read from JSON. The "jump" completion tweens the boss either to the centre or high on
 * the field, depending on mJumpToMid, and then plays "fall". The "fall" completion opens a
 * five-second dizzy window or raises the shield and starts a looping attack after 300 ms. Each
 * "attack" completion drops one row of barrels from the positive or negative list. Once a list is
 * used up, the side flips and the boss jumps to the centre to become dizzy. Stage HP thresholds
 * advance the stage and cut dizziness short.
 */
using System.Collections.Generic;
using DG.Tweening;
using ValroVo.Audio;
using ValroVo.MEvent;
using ValroVo.Timer;
using ValroVo.Utils;
using Newtonsoft.Json;
using Spine;
using UnityEngine;

namespace ValroVo.SceneObj
{
    /// <summary>
    /// Root type for the DonkeySkeleton JSON; its dictionary is keyed by skill stage.
    /// </summary>
    internal class DonkeySkeletonSkillInfos
    {
        public Dictionary<int, DonkeySkeletonSkillInfo> skillInfo = new Dictionary<int, DonkeySkeletonSkillInfo>();
    }

    public class SceneDonkeySkeleton : SceneBoss
    {
        /// <summary>
        /// Seconds; multiplied by 1000 for the timer, giving a 5000 ms dizzy window.
        /// </summary>
        private readonly uint DizzyTime = 5;

        /// <summary>
        /// Milliseconds between landing shielded and the start of the attack loop.
        /// </summary>
        private readonly uint PrepareAttackTime = 300;

        /// <summary>
        /// Interval in milliseconds of the AttackOnce loop.
        /// </summary>
        private readonly uint SkillCD = 2000;

        [SerializeField] private SceneEffect effectFall;

        [SerializeField] private SceneEffect effectIdle;

        [SerializeField] private SceneEffect effectAttack;

        [SerializeField] private SceneEffect effectDizzy;

        [SerializeField] private SceneEffect effectDead;

        [SerializeField] private SceneEffect effectBeattack;

        [SerializeField] private SceneEffect effectShield;

        /// <summary>
        /// Chooses positionsPositive or positionsNegative. It flips each time a list is exhausted
        /// and is reset to true on a stage change.
        /// </summary>
        private bool mPositive = true;

        private Dictionary<int, DonkeySkeletonSkillInfo> mSkillInfo;

        /// <summary>
        /// Key into mSkillInfo. If a stage has no entry, AttackAnimationComplete returns without
        /// spawning or advancing, so the attack loop keeps running.
        /// </summary>
        private int mSkillStage;

        /// <summary>
        /// Row within the current list; each completed attack animation consumes one row.
        /// </summary>
        private int mSkillIndex;

        /// <summary>
        /// Set before OnJump; JumpAnimationComplete and FallAnimationComplete read it to pick the
        /// destination and the landing outcome.
        /// </summary>
        private bool mJumpToMid;

        /// <summary>
        /// If the JSON cannot be loaded, the method returns before mSkillInfo is set or the idle
        /// animation plays.
        /// </summary>
        public override void InitEnemyInfo(int enemyId, Vector2 position, AutoConfig.o_config_monster config)
        {
            Debug.LogFormat("{0}:InitEnemyInfo", GetType().Name);
            base.InitEnemyInfo(enemyId, position, config);
            mIsBoss = true;
            TextAsset textAsset;
            if (!LoadHelper.LoadRes(Global.JsonSkillInfoDirPath, "DonkeySkeleton", out textAsset)) return;
            var tmpInfo =
                JsonConvert.DeserializeObject<DonkeySkeletonSkillInfos>(textAsset.text);
            mSkillInfo = tmpInfo.skillInfo;
            PlayAnimationIdle();
        }

        public override void BeAttackByPlayer(ScenePlayer player)
        {
            if (!mAlive)
                return;
            if (mInvincible)
                return;
            Singleton<AudioManager>.Instance.PlaySound(ESoundName.MonsterBeattack);
            if (mEffectHit)
                mEffectHit.PlayEffect();
            mHp--;
            Singleton<EventManager>.Instance.Fire(eEventType.BossHpChange, SceneObjKey, mHp, mMaxHp);
            if (mHp <= 0)
            {
                mHp = 0;
                OnDie();
            }
            else
            {
                effectBeattack.PlayEffect();
                // On a threshold, the stage advances and the positive list is selected again, then
                // EarlyAttack cancels any dizzy timer and jumps at once.
                if (mStageHps.Contains(mHp))
                {
                    mStageHps.Remove(mHp);
                    mSkillStage++;
                    mPositive = true;
                    EarlyAttack();
                }
            }
        }

        /// <summary>
        /// Clears the dizzy timer so PrepareAttack cannot start a jump after death;
        /// PlayAnimationDead changes only effects.
        /// </summary>
        public override void OnDie(bool bomb = false, bool darts = false)
        {
            if (!Alive)
                return;
            mAlive = false;
            TimerManager.Clear(eTimerName.BossDonkeyDizzy, PrepareAttack);
            PlayAnimationDead();
            TimerManager.Once(eTimerName.EnemyDeathOver, 3000, true, OnEnemyDeathOver);
            Singleton<FightManager>.Instance.KillBoss(this);
            Singleton<GameManager>.Instance.ShakeCamera();
            Singleton<EventManager>.Instance.Fire(eEventType.EnemyDie, SceneObjKey);
            Singleton<TaskManager>.Instance.OnMonsterDead(mEnemyId);
        }

        /// <summary>
        /// Uses the current mJumpToMid. It starts false, so the first call lands at attack height.
        /// </summary>
        public override void MoveToAttackPosition()
        {
            Debug.LogFormat("{0}:MoveToAttackPosition", GetType().Name);
            OnJump();
        }

        protected override void OnAnimationComplete(TrackEntry trackEntry)
        {
            switch (trackEntry.Animation.Name)
            {
                case "jump":
                    JumpAnimationComplete();
                    break;
                case "fall":
                    // On level 1 the fall settles into idle, so neither dizziness nor attacks
                    // start from it.
                    if (Singleton<GameManager>.Instance.CurrentLevel == 1)
                        PlayAnimationIdle();
                    else
                        FallAnimationComplete();
                    break;
                case "attack":
                    AttackAnimationComplete();
                    break;
            }
        }

        /// <summary>
        /// Starts an endless AttackOnce loop. Only AttackAnimationComplete, once a list is
        /// exhausted, or OnRelease clears it.
        /// </summary>
        public void CastSkill(object[] param)
        {
            Debug.LogFormat("{0}:CastSkill", GetType().Name);
            TimerManager.Loop(eTimerName.BossDonkeyAttack, SkillCD, AttackOnce);
        }

        private void AttackOnce(object[] param)
        {
            Debug.LogFormat("{0}:AttackOnce", GetType().Name);
            // While ItemTweenPause is set, the tick is skipped entirely: no attack animation
            // plays, so no barrels drop and mSkillIndex stays put.
            if (Singleton<FightManager>.Instance.ItemTweenPause)
                return;
            PlayAnimationAttack();
            Singleton<GameManager>.Instance.ShakeCamera();
            Singleton<AudioManager>.Instance.PlaySound(ESoundName.DonkeyBomb);
        }

        protected override void OnRelease()
        {
            base.OnRelease();
            TimerManager.Clear(eTimerName.EnemyDeathOver, OnEnemyDeathOver);
            TimerManager.Clear(eTimerName.BossDonkeyAttack, AttackOnce);
            TimerManager.Clear(eTimerName.BossDonkeyDizzy, PrepareAttack);
            TimerManager.Clear(eTimerName.BossDonkeyPrepareAttack, CastSkill);
        }

        /// <summary>
        /// Sends the next jump to the centre, where the fall leads to dizziness.
        /// </summary>
        public void PrepareDizzy()
        {
            Debug.LogFormat("{0}:PrepareDizzy", GetType().Name);
            mJumpToMid = true;
            OnJump();
        }

        /// <summary>
        /// Cancels the pending dizzy timer before calling PrepareAttack directly, so the jump is
        /// not triggered twice.
        /// </summary>
        public void EarlyAttack()
        {
            Debug.LogFormat("{0}:EarlyAttack", GetType().Name);
            TimerManager.Clear(eTimerName.BossDonkeyDizzy, PrepareAttack);
            PrepareAttack(null);
        }

        /// <summary>
        /// GuideJump and GuideFall only play animations, but their completions still pass through
        /// OnAnimationComplete and so trigger the same tween and landing logic.
        /// </summary>
        public void GuideJump()
        {
            Debug.LogFormat("{0}:GuideJump", GetType().Name);
            PlayAnimationJump();
        }

        public void GuideFall()
        {
            Debug.LogFormat("{0}:GuideFall", GetType().Name);
            PlayAnimationFall();
        }

        /// <summary>
        /// Called by the dizzy timer or with null; it clears mJumpToMid so the jump lands at attack
        /// height.
        /// </summary>
        private void PrepareAttack(params object[] param)
        {
            Debug.LogFormat("{0}:PrepareAttack", GetType().Name);
            mJumpToMid = false;
            OnJump();
        }

        /// <summary>
        /// The boss is invincible, without thorns and without the shield for the whole jump.
        /// </summary>
        private void OnJump()
        {
            Debug.LogFormat("{0}:OnJump", GetType().Name);
            ResumeInvincibleState();
            CancelThornsState();
            effectShield.StopEffect();
            PlayAnimationJump();
            Singleton<GameManager>.Instance.ShakeCamera();
        }

        private void OnFall()
        {
            Debug.LogFormat("{0}:OnFall", GetType().Name);
            PlayAnimationFall();
        }

        private void JumpAnimationComplete()
        {
            Debug.LogFormat("{0}:JumpAnimationComplete JumpToMid:{1}", GetType().Name, mJumpToMid);
            var desPos = Vector3.zero;
            var areaSize = GameMath.GetRealSize();
            // x is 0. y is 0 for the centre, or 60% of half the field height. Example: a real
            // height of 1600 gives 1600 / 2 * 0.6 = 480.
            desPos.y = mJumpToMid ? 0 : areaSize.y / 2 * 0.6f;
            var tween = transform.DOLocalMove(desPos, 1);
            tween.SetEase(Ease.Linear);
            tween.OnComplete(OnFall);
        }

        /// <summary>
        /// A centre landing cancels invincibility and thorns and schedules PrepareAttack after 5000
        /// ms. An attack-height landing restores thorns, shows the shield and schedules CastSkill
        /// after 300 ms.
        /// </summary>
        private void FallAnimationComplete()
        {
            Debug.LogFormat("{0}:FallAnimationComplete JumpToMid:{1}", GetType().Name, mJumpToMid);
            if (mJumpToMid)
            {
                CancelInvincibleState();
                CancelThornsState();
                PlayAnimationDizzy();
                TimerManager.Once(eTimerName.BossDonkeyDizzy, DizzyTime * 1000, true,
                    PrepareAttack);
            }
            else
            {
                ResumeThornsState();
                PlayAnimationShield();
                TimerManager.Once(eTimerName.BossDonkeyPrepareAttack, PrepareAttackTime, true,
                    CastSkill);
            }

            // Plays in both branches; it is started after PlayAnimationDizzy, whose StopAllEffect
            // call would otherwise stop it.
            effectAttack.PlayEffect();
            Singleton<GameManager>.Instance.ShakeCamera();
            Singleton<AudioManager>.Instance.PlaySound(ESoundName.DonkeyFall);
        }

        /// <summary>
        /// Runs after every "attack" animation. Example with 3 rows: attacks one to three drop rows
        /// 0 to 2, and the fourth completion finds mSkillIndex 3, so it flips sides and stops the
        /// loop without dropping barrels.
        /// </summary>
        private void AttackAnimationComplete()
        {
            if (!mSkillInfo.TryGetValue(mSkillStage, out var skillInfos))
                return;
            // If the barrel prefab cannot be loaded, nothing spawns and mSkillIndex does not
            // advance.
            if (!LoadHelper.LoadRes<GameObject>(Global.ItemDirPath, "BoomBarrel0", out var barrel))
                return;

            var pList = mPositive ? skillInfos.positionsPositive : skillInfos.positionsNegative;
            if (mSkillIndex >= pList.Length)
            {
                mSkillIndex = 0;
                mPositive = !mPositive;
                TimerManager.Clear(eTimerName.BossDonkeyAttack, AttackOnce);
                PrepareDizzy();
                return;
            }

            // Each value in the row is an x position; every barrel starts 300 units below the
            // boss's current y.
            for (var i = 0; i < pList[mSkillIndex].Length; i++)
            {
                var bomb = Instantiate(barrel);
                var sbb = bomb.GetComponent<SceneBoomBarrel>();
                sbb.OnInit();
                Singleton<FightManager>.Instance.AddItem(sbb);
                bomb.transform.localPosition =
                    new Vector3(pList[mSkillIndex][i], transform.localPosition.y - 300, 0);
                // After its "fall" animation, each barrel rolls for 3 s down to the bottom edge at
                // -height / 2 and is then destroyed through DestoryItem.
                sbb.PlayAnimation("fall", false, delegate
                {
                    sbb.PlayAnimation("roll", true);
                    var areaSize = GameMath.GetRealSize();
                    var tween = bomb.transform.DOLocalMoveY(-areaSize.y / 2, 3f);
                    tween.SetEase(Ease.Linear);
                    tween.onComplete = delegate { Singleton<FightManager>.Instance.DestoryItem(sbb); };
                });
            }

            mSkillIndex++;
        }

        /// <summary>
        /// effectShield is left out, so the shield survives animation changes until OnJump stops
        /// it.
        /// </summary>
        private void StopAllEffect()
        {
            effectIdle.StopEffect();
            effectAttack.StopEffect();
            effectDizzy.StopEffect();
            effectFall.StopEffect();
            effectDead.StopEffect();
            effectBeattack.StopEffect();
        }

        /// <summary>
        /// effectIdle plays only when showHudun is true; otherwise it stays stopped after
        /// StopAllEffect.
        /// </summary>
        private void PlayAnimationIdle(bool showHudun = false)
        {
            PlayAnimation("idle", true);
            StopAllEffect();
            if (showHudun)
                effectIdle.PlayEffect();
            else
                effectIdle.StopEffect();
        }

        private void PlayAnimationAttack()
        {
            PlayAnimation("attack", false);
            StopAllEffect();
            effectAttack.PlayEffect();
        }

        private void PlayAnimationDizzy()
        {
            PlayAnimation("dizzy", true);
            StopAllEffect();
            effectDizzy.PlayEffect();
        }

        private void PlayAnimationJump()
        {
            PlayAnimation("jump", false);
            StopAllEffect();
        }

        private void PlayAnimationFall()
        {
            PlayAnimation("fall", false);
            StopAllEffect();
            effectFall.PlayEffect();
        }

        /// <summary>
        /// Changes only effects; no animation is started here.
        /// </summary>
        private void PlayAnimationDead()
        {
            StopAllEffect();
            effectDead.PlayEffect();
        }

        /// <summary>
        /// Only OnJump stops this effect, because StopAllEffect leaves it running.
        /// </summary>
        private void PlayAnimationShield()
        {
            effectShield.PlayEffect();
        }
    }
}
