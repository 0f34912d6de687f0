/*
 * Runs a looping boss fight driven by per-stage skill data read from JSON. The boss hides and
 * tweens to a fixed attack point, then appears, and two seconds later summons moles and bombs from
 * a randomly chosen call set for the current mSkillStage. When the last summoned mole dies,
 * reported through the EnemyDie event, the boss moves to the stage's position, drops bombs and
 * starts three loop timers that chase the hero and test a hide polygon. If the hero enters the
 * polygon, the hero is hit and the cycle restarts. If a bomb enters it, the boss appears with
 * mAttackFlag set and is dizzy for four seconds. Hitting a stage HP threshold advances the stage
 * and ends the dizziness at once.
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
    public class SceneBrownShark : SceneBoss
    {
        /// <summary>
        /// Polygon tested by OnCheckPlayer and OnCheckBomb; its position is offset by the boss
        /// position, so the test area travels with the boss.
        /// </summary>
        [SerializeField] private RectTransform hideRange;

        [SerializeField] private RectTransform appearRange;

        [SerializeField] private SceneEffect effectAppear;

        [SerializeField] private SceneEffect effectDizzy;

        [SerializeField] private SceneEffect effectHide;

        [SerializeField] private SceneEffect effectIdle2;

        [SerializeField] private SceneEffect effectWalk;

        /// <summary>
        /// Scene keys of the moles created by the current CastSkill. OnSoldierDie removes them one
        /// by one, and the removal that empties the list starts the chase phase.
        /// </summary>
        private readonly List<int> mSoldierIds = new List<int>();

        /// <summary>
        /// Enemy id passed to CreateEnemy for each summoned soldier. The result is cast to
        /// SceneMole, so the id must produce that type or the cast throws.
        /// </summary>
        private readonly int SoldierId = 1009;

        /// <summary>
        /// Bombs placed during the summon phase; OnSoldierAllDie destroys them when the chase phase
        /// starts.
        /// </summary>
        private readonly List<SceneSharkBomb> mSoldierBombs = new List<SceneSharkBomb>();

        /// <summary>
        /// Bombs placed for the chase phase. OnCheckBomb tests them against the hide polygon, and
        /// ClearAllBombs destroys them.
        /// </summary>
        private readonly List<SceneSharkBomb> mBombs = new List<SceneSharkBomb>();

        [SerializeField] private SceneEffect effectDead;

        [SerializeField] private SceneEffect effectBeattack;

        /// <summary>
        /// Call sets keyed by mSkillStage. A stage with no entry makes CastSkill and
        /// OnSoldierAllDie stop right after their hide animation.
        /// </summary>
        private Dictionary<int, BossBrownSharkAttackMode> mSkillInfo;

        /// <summary>
        /// Starts at 0 and grows by one each time EarlyLeaveDizzyState runs.
        /// </summary>
        private int mSkillStage;

        /// <summary>
        /// Separates the two ways "appear" is reached. It is false after arriving at the attack
        /// point, so no dizziness follows. It is true after a bomb reached the boss, which makes
        /// AppearAnimationComplete start the dizzy window.
        /// </summary>
        private bool mAttackFlag;

        /// <summary>
        /// Handle returned by Bind, kept so OnRelease can unbind the same listener.
        /// </summary>
        private EventObject EnemyDieEvent;

        /// <summary>
        /// If the skill JSON fails to load, the method returns before mSkillInfo, the EnemyDie
        /// binding and the idle animation are set up.
        /// </summary>
        public override void InitEnemyInfo(int enemyId, Vector2 position, AutoConfig.o_config_monster config)
        {
            Debug.LogFormat("{0}:InitEnemyInfo", GetType().Name);
            base.InitEnemyInfo(enemyId, position, config);
            mIsBoss = true;
            TextAsset textAsset;
            if (!LoadHelper.LoadRes(Global.JsonSkillInfoDirPath, "BrownShark", out textAsset)) return;
            var tmpInfo = JsonConvert.DeserializeObject<BrownSharkSkillInfos>(textAsset.text);
            mSkillInfo = tmpInfo.skillInfo;
            // Fires for every enemy death, including this boss's own. OnSoldierDie filters by the
            // keys in mSoldierIds. Unbound in OnRelease.
            EnemyDieEvent = Singleton<EventManager>.Instance.Bind(eEventType.EnemyDie, OnSoldierDie);
            PlayAnimationIdle();
        }

        /// <summary>
        /// Starts each attack cycle; it is called from LeaveDizzyState and from OnCheckPlayer, and
        /// it does nothing once the boss is dead.
        /// </summary>
        public override void MoveToAttackPosition()
        {
            Debug.LogFormat("{0}:MoveToAttackPosition", GetType().Name);
            if (!mAlive)
                return;
            PlayAnimationHide();
            effectWalk.PlayEffect();
            MoveToAttackPoint(delegate
            {
                ResumeThornsState();
                PlayAnimationAppear();
                // Cleared before the appear animation finishes, so AppearAnimationComplete skips
                // the dizzy branch for this arrival.
                mAttackFlag = false;
                // CastSkill runs 2000 ms after arrival; OnRelease clears this timer by the same
                // name and callback.
                TimerManager.Once(eTimerName.BossBrownSharkDelayCastSkill, 2000, true, CastSkill);
            });
        }

        /// <summary>
        /// Each accepted hit removes exactly one HP. Hits are ignored while dead or invincible, so
        /// damage only lands in windows where invincibility has been cancelled, such as the dizzy
        /// state.
        /// </summary>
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
            // Listeners receive the decremented HP, including 0 on the killing hit, before the
            // death branch runs.
            Singleton<EventManager>.Instance.Fire(eEventType.BossHpChange, SceneObjKey, mHp, mMaxHp);
            if (mHp <= 0)
            {
                effectDead.PlayEffect();
                mHp = 0;
                OnDie();
            }
            else
            {
                effectBeattack.PlayEffect();
                // Thresholds match by exact value and are removed, so each fires once. Example:
                // with mStageHps {6, 3} and HP 7, the next hit lands on 6, triggers the stage
                // change and leaves {3}.
                if (mStageHps.Contains(mHp))
                {
                    mStageHps.Remove(mHp);
                    EarlyLeaveDizzyState();
                }
            }
        }

        /// <summary>
        /// Only the "appear" completion is handled; "hide", "idle", "idle2" and "dizzy" completions
        /// are ignored.
        /// </summary>
        protected override void OnAnimationComplete(TrackEntry trackEntry)
        {
            switch (trackEntry.Animation.Name)
            {
                case "appear":
                    Debug.LogFormat("{0}:OnAnimationComplete {1}", GetType().Name,
                        trackEntry.Animation.Name);
                    AppearAnimationComplete();
                    break;
            }
        }

        /// <summary>
        /// Timer callback scheduled by MoveToAttackPosition. Random.Range with integers excludes
        /// the upper bound, so with 3 call sets the index is 0, 1 or 2.
        /// </summary>
        public void CastSkill(object[] param)
        {
            Debug.LogFormat("{0}:CastSkill", GetType().Name);
            PlayAnimationHide();
            if (!mSkillInfo.TryGetValue(mSkillStage, out var skillInfos))
                return;
            var calls = skillInfos.positions[Random.Range(0, skillInfos.positions.Count)];
            // Reset before the new summons. Keys are only added inside the 1000 ms timers below,
            // so the list fills after the circle effects appear.
            mSoldierIds.Clear();
            for (var i = 0; i < calls.Count; i++)
            {
                var info = calls[i];
                if (info.type == BSCallInfoType.Soldier)
                {
                    var effect = Singleton<EffectManager>.Instance.PlayEffect(EEffectName.SummonCircleSmall);
                    effect.transform.localPosition = info.position;
                    // Because info is declared inside the loop, each closure captures its own
                    // entry, and each mole spawns at the same spot as its circle effect.
                    TimerManager.Once(eTimerName.MoleAppear, 1000, false, param2 =>
                    {
                        var enemy = (SceneMole) Singleton<FightManager>.Instance.CreateEnemy(SoldierId,
                            info.position);
                        mSoldierIds.Add(enemy.SceneObjKey);
                        enemy.PlayAnimationAppear();
                    });
                }
                else if (info.type == BSCallInfoType.Bomb)
                {
                    // A bomb entry is skipped without notice if the prefab cannot be loaded.
                    if (LoadHelper.LoadRes<GameObject>(Global.ItemDirPath, "Bomb", out var prefab))
                    {
                        var itemObj = Instantiate(prefab);
                        var bomb = itemObj.GetComponent<SceneSharkBomb>();
                        bomb.OnInit();
                        Singleton<FightManager>.Instance.AddItem(bomb);
                        itemObj.transform.localPosition = info.position;
                        mSoldierBombs.Add(bomb);
                    }
                }
            }
        }

        /// <summary>
        /// Unbinds the EnemyDie listener and clears each named timer with the callback it was
        /// started with, so these callbacks stop running for a released boss.
        /// </summary>
        protected override void OnRelease()
        {
            base.OnRelease();
            Singleton<EventManager>.Instance.UnBind(EnemyDieEvent);
            TimerManager.Clear(eTimerName.EnemyDeathOver, OnEnemyDeathOver);
            TimerManager.Clear(eTimerName.BossBrownSharkDelayCastSkill, CastSkill);
            TimerManager.Clear(eTimerName.BossBrownSharkTrackPlayer, OnTrackPlayer);
            TimerManager.Clear(eTimerName.BossBrownSharkCheckPlayer, OnCheckPlayer);
            TimerManager.Clear(eTimerName.BossBrownSharkCheckBomb, OnCheckBomb);
            TimerManager.Clear(eTimerName.BossBrownSharkDizzy, LeaveDizzyState);
        }

        /// <summary>
        /// The Alive guard makes repeated calls harmless. The death events fire once, and
        /// OnEnemyDeathOver runs 3000 ms later.
        /// </summary>
        public override void OnDie(bool bomb = false, bool darts = false)
        {
            if (!Alive)
                return;
            mAlive = false;
            TimerManager.Once(eTimerName.EnemyDeathOver, 3000, true, OnEnemyDeathOver);
            Singleton<FightManager>.Instance.KillBoss(this);
            Singleton<GameManager>.Instance.ShakeCamera();
            Singleton<EventManager>.Instance.Fire(eEventType.EnemyDie, SceneObjKey);
            Singleton<TaskManager>.Instance.OnMonsterDead(mEnemyId);
        }

        /// <summary>
        /// Destination is x 0 and y ScreenHeight / 2 - 260 in local space. For example, a
        /// ScreenHeight of 1920 gives y 700. The callback is assigned to onComplete, so it runs
        /// when the 1 s linear tween finishes.
        /// </summary>
        private void MoveToAttackPoint(TweenCallback callback)
        {
            Debug.LogFormat("{0}:MoveToAttackPoint", GetType().Name);
            var midPosY = Global.ScreenHeight / 2f - 260;
            var desPos = new Vector3(0, midPosY, 0);
            var tween = transform.DOLocalMove(desPos, 1f);
            tween.SetEase(Ease.Linear);
            tween.onComplete = callback;
        }

        /// <summary>
        /// args[0] is unboxed as the int scene key sent by EnemyDie. Keys not in mSoldierIds,
        /// including the boss's own, change nothing.
        /// </summary>
        private void OnSoldierDie(params object[] args)
        {
            Debug.LogFormat("{0}:OnSoldierDie", GetType().Name);
            var enemyKey = (int) args[0];
            if (mSoldierIds.Contains(enemyKey))
            {
                mSoldierIds.Remove(enemyKey);
                if (mSoldierIds.Count == 0) OnSoldierAllDie();
            }
        }

        /// <summary>
        /// Runs once per cast, when the last tracked mole dies. It hides the boss, removes the
        /// summon-phase bombs and tweens for 1 s to the stage's bossPosition. The chase-phase bombs
        /// and timers start only when that tween completes.
        /// </summary>
        private void OnSoldierAllDie()
        {
            Debug.LogFormat("{0}:OnSoldierAllDie", GetType().Name);
            PlayAnimationHide();
            ClearAllSoldierBombs();
            if (!mSkillInfo.TryGetValue(mSkillStage, out var skillInfos))
                return;
            var tween = transform.DOLocalMove(skillInfos.bossPosition, 1f);
            tween.SetEase(Ease.Linear);
            tween.onComplete = delegate
            {
                for (var i = 0; i < skillInfos.bombPositions.Count; i++)
                    if (LoadHelper.LoadRes<GameObject>(Global.ItemDirPath, "Bomb", out var prefab))
                    {
                        var itemObj = Instantiate(prefab);
                        var bomb = itemObj.GetComponent<SceneSharkBomb>();
                        bomb.OnInit();
                        Singleton<FightManager>.Instance.AddItem(bomb);
                        itemObj.transform.localPosition = skillInfos.bombPositions[i];
                        mBombs.Add(bomb);
                    }

                // Chasing retargets every 200 ms, the hero check runs every 100 ms and the bomb
                // check every 200 ms; all three are stopped together by OnCheckPlayer, OnCheckBomb
                // or OnRelease.
                TimerManager.Loop(eTimerName.BossBrownSharkTrackPlayer, 200, OnTrackPlayer);
                TimerManager.Loop(eTimerName.BossBrownSharkCheckPlayer, 100, OnCheckPlayer);
                TimerManager.Loop(eTimerName.BossBrownSharkCheckBomb, 200, OnCheckBomb);
            };
        }

        /// <summary>
        /// Loop callback started by OnSoldierAllDie. When the boss is already on the hero, the
        /// distance and so the tween duration are 0.
        /// </summary>
        private void OnTrackPlayer(params object[] param)
        {
            var target = Singleton<FightManager>.Instance.CurrentHero.transform.localPosition;
            var offset = target - transform.localPosition;
            // The duration is scaled by distance to give a steady speed of about 360 units per
            // second. Example: 720 units away takes a 2 s tween. A new tween replaces the last one
            // every 200 ms.
            transform.DOKill();
            transform.DOLocalMove(target, offset.magnitude / 360);
        }

        /// <summary>
        /// The polygon origin is hideRange's local offset plus the boss position. The hero counts
        /// as caught when inside it.
        /// </summary>
        private void OnCheckPlayer(params object[] param)
        {
            var hero = Singleton<FightManager>.Instance.CurrentHero;
            var pInHide = GameMath.IsPointInPolygonHelper(hero.transform.localPosition, hideRange,
                hideRange.localPosition + transform.localPosition);
            // Stops all three loops and the chase tween before restarting, so no further check
            // fires while the boss travels back to the attack point.
            if (pInHide)
            {
                hero.BeAttacked(this);
                TimerManager.Clear(eTimerName.BossBrownSharkTrackPlayer, OnTrackPlayer);
                TimerManager.Clear(eTimerName.BossBrownSharkCheckPlayer, OnCheckPlayer);
                TimerManager.Clear(eTimerName.BossBrownSharkCheckBomb, OnCheckBomb);
                transform.DOKill();
                ClearAllBombs();
                MoveToAttackPosition();
            }
        }

        /// <summary>
        /// Several bombs can be inside the polygon on the same tick; each match repeats the stop,
        /// appear and flag steps.
        /// </summary>
        private void OnCheckBomb(params object[] param)
        {
            var bombReached = false;
            foreach (var bomb in mBombs)
            {
                // Skips entries whose objects Unity already treats as destroyed.
                if (bomb == null)
                    continue;
                var pInHide = GameMath.IsPointInPolygonHelper(bomb.transform.localPosition, hideRange,
                    hideRange.localPosition + transform.localPosition);
                if (pInHide)
                {
                    TimerManager.Clear(eTimerName.BossBrownSharkTrackPlayer, OnTrackPlayer);
                    TimerManager.Clear(eTimerName.BossBrownSharkCheckPlayer, OnCheckPlayer);
                    TimerManager.Clear(eTimerName.BossBrownSharkCheckBomb, OnCheckBomb);
                    transform.DOKill();
                    bombReached = true;
                    // The flag is set in the same call as the appear animation starts, so it is in
                    // place before AppearAnimationComplete reads it.
                    PlayAnimationAppear();
                    mAttackFlag = true;
                }
            }

            // Clearing happens after the foreach, because emptying mBombs inside the loop would
            // invalidate its enumerator.
            if (bombReached)
                ClearAllBombs();
        }

        /// <summary>
        /// Runs from the 4000 ms dizzy timer, or directly with null from EarlyLeaveDizzyState. It
        /// restores invincibility before the next cycle starts.
        /// </summary>
        private void LeaveDizzyState(params object[] param)
        {
            Debug.LogFormat("{0}:LeaveDizzyState", GetType().Name);
            effectDizzy.StopEffect();
            ResumeInvincibleState();
            MoveToAttackPosition();
        }

        /// <summary>
        /// Clears the pending dizzy timer first, so LeaveDizzyState does not run a second time when
        /// the 4000 ms expire.
        /// </summary>
        private void EarlyLeaveDizzyState()
        {
            Debug.LogFormat("{0}:EarlyLeaveDizzyState", GetType().Name);
            mSkillStage++;
            TimerManager.Clear(eTimerName.BossBrownSharkDizzy, LeaveDizzyState);
            LeaveDizzyState(null);
        }

        /// <summary>
        /// Hands each chase-phase bomb to DestoryItem, then empties the list so later checks see
        /// none.
        /// </summary>
        private void ClearAllBombs()
        {
            Debug.LogFormat("{0}:ClearAllBombs", GetType().Name);
            foreach (var bomb in mBombs)
                Singleton<FightManager>.Instance.DestoryItem(bomb);
            mBombs.Clear();
        }

        private void ClearAllSoldierBombs()
        {
            Debug.LogFormat("{0}:ClearAllSoldierBombs", GetType().Name);
            foreach (var bomb in mSoldierBombs)
                Singleton<FightManager>.Instance.DestoryItem(bomb);
            mSoldierBombs.Clear();
        }

        private void StopAllEffect()
        {
            effectAppear.StopEffect();
            effectDizzy.StopEffect();
            effectHide.StopEffect();
            effectIdle2.StopEffect();
            effectWalk.StopEffect();
            effectDead.StopEffect();
            effectBeattack.StopEffect();
        }

        private void PlayAnimationHide()
        {
            PlayAnimation("hide", false);
            effectHide.PlayEffect();
        }

        /// <summary>
        /// "appear" is the only animation whose completion OnAnimationComplete acts on.
        /// </summary>
        private void PlayAnimationAppear()
        {
            PlayAnimation("appear", false);
            effectAppear.PlayEffect();
        }

        private void PlayAnimationIdle()
        {
            PlayAnimation("idle", false);
        }

        private void PlayAnimationIdle2()
        {
            PlayAnimation("idle2", false);
            effectIdle2.PlayEffect();
        }

        private void PlayAnimationDizzy()
        {
            PlayAnimation("dizzy", false);
            effectDizzy.PlayEffect();
        }

        /// <summary>
        /// Continues only for the bomb-triggered appear. It cancels invincibility and thorns, plays
        /// the dizzy animation and ends the window with LeaveDizzyState after 4000 ms. mAttackFlag
        /// is not reset here; the arrival callback in MoveToAttackPosition resets it.
        /// </summary>
        private void AppearAnimationComplete()
        {
            if (!mAttackFlag)
                return;
            Debug.LogFormat("{0}:AppearAnimationComplete", GetType().Name);
            CancelInvincibleState();
            CancelThornsState();
            PlayAnimationDizzy();
            TimerManager.Once(eTimerName.BossBrownSharkDizzy, 4000, true,
                LeaveDizzyState);
        }
    }
}
