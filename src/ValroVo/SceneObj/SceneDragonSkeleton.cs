/*
 * Runs a boss that repeats skill rounds read from a JSON resource. After a one-second climb to its
 * attack point, CastSkill picks a random attack mode for the current stage. A 100 ms loop then
 * lays bat bombs stage by stage, a bat drops one second later, and four seconds after that a 500
 * ms loop spits fireballs until FireMaxNum is reached, which calls CastSkill again.
 * EnterDizzyState stuns the boss for four seconds and cancels its invincibility, so player hits
 * can lower mHp; reaching a value listed in mStageHps ends the stun early and advances
 * mSkillStage. OnRelease cancels all the named timers this class schedules.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using ValroVo;
using ValroVo.MEvent;
using ValroVo.Timer;
using ValroVo.Utils;
using Newtonsoft.Json;
using Spine.Unity;
using UnityEngine;

//神之骸骨boss
namespace ValroVo.SceneObj
{
    public class SceneDragonSkeleton : SceneBoss
    {
        [SerializeField]
        private SceneEffect effectAccumulate;//聚气

        [SerializeField]
        private SceneEffect effectFire;//吐火

        [SerializeField]
        private SceneEffect effectDizzy;//眩晕

        [SerializeField]
        private SceneEffect effectBomb;//爆炸

        [SerializeField]
        private SceneEffect effectDead;//死亡

        [SerializeField]
        private SceneEffect effectBeattack;//其他阶段


        /// <summary>
        /// True from the moment CastSkill picks an attack mode until OnDropBatBomb runs out of bomb
        /// stages; it is false during the bat and fire phases and while stunned.
        /// </summary>
        public bool Casting
        {
            get
            {
                return mCasting;
            }
        }

        //火球发射上限数量
        private readonly int FireMaxNum = 30;

        //技能阶段
        Dictionary<int, List<BossDSAttackMode>> mSkillInfo;

        //当前技能;
        int mSkillStage;

        private bool mCasting;

        //分类攻击类型
        BossDSAttackMode mAttackMode;

        //蝙蝠
        SceneDropBat mDropBat;

        //阶段
        int mBombStage;
        //x轴
        int mBombIndex;

        //emit火球的数量
        int mFireNum;


        /// <summary>
        /// 初始化怪物
        /// </summary>
        /// <param name="enemyId"></param>
        /// <param name="position"></param>
        /// <param name="config"></param>
        public override void InitEnemyInfo(int enemyId, Vector2 position, AutoConfig.o_config_monster config)
        {
            // The base call copies hp, speed and soul from config, starts the AI frame loop and
            // loads the hit effect; player hits then drain mHp one point at a time.
            base.InitEnemyInfo(enemyId, position, config);
            mIsBoss = true;

            TextAsset textJsonAsset;
            // The skill table maps each stage number to the attack modes that stage may use. If
            // the resource doesn't load, the method returns before the idle animation and
            // mSkillInfo stays unset.
            if (LoadHelper.LoadRes<TextAsset>(Global.JsonSkillInfoDirPath, "DragonSkeleton", out textJsonAsset))
            {
                DragonSkeletonSkillInfos jsonInfos = JsonConvert.DeserializeObject<DragonSkeletonSkillInfos>(textJsonAsset.text);
                mSkillInfo = jsonInfos.skillInfo;
            }
            else
            {
                return;
            }
            PlayAnimationIdle();
        }

        public override void MoveToAttackPosition()
        {
            // Thorns resume and the first cast begins only when the one-second climb tween
            // completes.
            MoveToAttackPoint(() =>
            {
                ResumeThornsState();
                CastSkill();
            });
        }

        public override void BeAttackByPlayer(ScenePlayer player)
        {
            // Hits are ignored once dead and while mInvincible holds; EnterDizzyState calls
            // CancelInvincibleState and LeaveDizzyState calls ResumeInvincibleState, so hits land
            // during the stun.
            if (!mAlive)
            {
                return;
            }
            if (mInvincible)
            {
                return;
            }
            Singleton<ValroVo.Audio.AudioManager>.Instance.PlaySound(ValroVo.Audio.ESoundName.MonsterBeattack);
            if (mEffectHit)
            {
                mEffectHit.PlayEffect();
            }
            mHp--;

            // Listeners get the decremented hp and the max on every accepted hit, including the
            // killing one, before hp is clamped.
            Singleton<EventManager>.Instance.Fire(eEventType.BossHpChange, SceneObjKey, mHp, mMaxHp);

            if (mHp <= 0)
            {
                mHp = 0;
                OnDie();
            }
            else
            {
                effectBeattack.PlayEffect();
                // Each threshold fires once because it is removed on its first match, and since hp
                // falls by exactly one per hit, no threshold above 0 is skipped. Example: with 20
                // in mStageHps, the hit that takes mHp from 21 to 20 removes it, advances
                // mSkillStage and ends the stun at once.
                if (mStageHps.Contains(mHp))
                {
                    mStageHps.Remove(mHp);
                    EarlyLeaveDizzyState();
                }
            }
        }

        public override void OnDie(bool bomb = false, bool darts = false)
        {
            // The guard turns repeat calls into no-ops. The boss replaces the base death flow: the
            // bomb and darts flags are ignored, only effectDead plays, and OnEnemyDeathOver waits
            // 3000 ms instead of the base 1000 ms.
            if (!Alive)
            {
                return;
            }
            mAlive = false;

            PlayAnimationDead();

            TimerManager.Once(eTimerName.EnemyDeathOver, 3000, true, OnEnemyDeathOver);

            Singleton<FightManager>.Instance.KillBoss(this);

            Singleton<GameManager>.Instance.ShakeCamera();

            Singleton<EventManager>.Instance.Fire(eEventType.EnemyDie, SceneObjKey);

            Singleton<TaskManager>.Instance.OnMonsterDead(mEnemyId);
        }

        protected override void OnRelease()
        {
            // The base call clears the death and AI timers. The remaining lines cancel each timer
            // this class schedules, matched by name and callback.
            base.OnRelease();
            TimerManager.Clear(eTimerName.EnemyDeathOver, OnEnemyDeathOver);
            TimerManager.Clear(eTimerName.BossDragonDropBatBomb, OnDropBatBomb);
            TimerManager.Clear(eTimerName.BossDragonDropBat, DropBat);
            TimerManager.Clear(eTimerName.BossDragonDropBatClear, DropBatClear);
            TimerManager.Clear(eTimerName.BossDragonSpittingFire, OnSpittingFire);
            TimerManager.Clear(eTimerName.BossDragonDizzy, LeaveDizzyState);
            // The thorns timer's callback is an inline lambda with no stored reference, so it is
            // cleared by name with ClearAll.
            TimerManager.ClearAll(eTimerName.BossDragonResumeThorns);
        }

        protected override void OnAnimationComplete(Spine.TrackEntry trackEntry)
        {
            string animName = trackEntry.Animation.Name;
            // Only the dizzy clip, which is played without looping, has follow-up work; other
            // clips finish without action here.
            switch (animName)
            {
                case "dizzy":
                    //眩晕动画状态播放完毕
                    DizzyAnimationComplete();
                    break;
            }
        }

        /// <summary>
        /// 施放技能
        /// </summary>
        public void CastSkill()
        {
            // Idle plays first, even when the stage has no entry and no attack follows.
            PlayAnimationIdle();
            List<BossDSAttackMode> list;
            // If the current stage has no entry, the method returns with mCasting false and no
            // timer started, so the attack cycle stops until CastSkill is called again.
            if (mSkillInfo.TryGetValue(mSkillStage, out list) == false)
            {
                return;
            }
            // Random.Range with int bounds excludes the upper bound, so any index from 0 to
            // Count-1 can be chosen. Each stage list must hold at least one mode, because Range(0,
            // 0) returns 0 and indexing an empty list would fail.
            mAttackMode = list[UnityEngine.Random.Range(0, list.Count)];

            mCasting = true;

            // Starts the bomb placer at one tick per 100 ms. The round then runs through
            // OnDropBatBomb, DropBat, DropBatClear, PrepareSpittingFire and OnSpittingFire, which
            // calls CastSkill again.
            TimerManager.Loop(eTimerName.BossDragonDropBatBomb, 100, OnDropBatBomb);
        }

        /// <summary>
        /// 进入眩晕状态
        /// </summary>
        public void EnterDizzyState()
        {
            // Clears the pending DropBatClear that DropBat scheduled, so no fire follows the stun.
            TimerManager.Clear(eTimerName.BossDragonDropBatClear, DropBatClear);

            // All effects stop first, so the accumulate or fire effect doesn't stay on during the
            // stun.
            StopAllEffect();

            effectBomb.PlayEffect();
            PlayAnimationDizzy();

            CancelInvincibleState();
            CancelThornsState();

            // The stun lasts 4000 ms unless EarlyLeaveDizzyState cancels this timer first.
            TimerManager.Once(eTimerName.BossDragonDizzy, 4000, true, LeaveDizzyState);
        }

        /// <summary>
        /// 提前退出眩晕状态
        /// </summary>
        public void EarlyLeaveDizzyState()
        {
            // The stage rises before the stun ends, so the CastSkill inside LeaveDizzyState
            // already draws from the next stage's modes.
            mSkillStage++;
            // Cancelling the pending 4000 ms timer stops LeaveDizzyState from running a second
            // time and starting a second cast.
            TimerManager.Clear(eTimerName.BossDragonDizzy, LeaveDizzyState);

            LeaveDizzyState();
        }

        /// <summary>
        /// 移动到攻击点
        /// </summary>
        /// <param name="callback"></param>
        private void MoveToAttackPoint(TweenCallback callback)
        {
            // Example: with a real screen height of 1920, topY is 960 and the boss settles at
            // local y 560, reached in one second at constant speed.
            float topY = GameMath.GetRealSize().y / 2;
            float moveY = topY - 400;

            TweenerCore<Vector3, Vector3, VectorOptions> tween = transform.DOLocalMoveY(moveY, 1);
            tween.SetEase(Ease.Linear);
            // onComplete is assigned, not added to, so the callback is the tween's only completion
            // handler.
            tween.onComplete = callback;
        }

        /// <summary>
        /// 离开眩晕状态
        /// </summary>
        private void LeaveDizzyState(params object[] param)
        {
            // Invincibility returns at once, but thorns return only after 1000 ms. The new cast
            // starts immediately, using the stage set by EarlyLeaveDizzyState when that method was
            // the caller.
            StopAllEffect();

            ResumeInvincibleState();
            TimerManager.Once(eTimerName.BossDragonResumeThorns, 1000, true, (param_t) =>
            {
                ResumeThornsState();
            });
            CastSkill();
        }

        /// <summary>
        /// 释放蝙蝠炸弹
        /// </summary>
        /// <param name="param"></param>
        private void OnDropBatBomb(params object[] param)
        {
            // Each 100 ms tick does one of three things: places one bomb, moves to the next stage,
            // or ends placement. Example: stages of 3 and 2 points take 3 bomb ticks, 1 advance
            // tick, 2 bomb ticks, 1 advance tick and 1 ending tick, after which DropBat is
            // scheduled 1000 ms later.
            List<List<Vector3>> bombList = mAttackMode.positions;
            //放置结束
            if (mBombStage < 0 || mBombStage >= bombList.Count)
            {
                // Ending the loop resets both indices so the next cast starts from its first bomb,
                // and clears Casting.
                TimerManager.Clear(eTimerName.BossDragonDropBatBomb, OnDropBatBomb);
                mBombStage = 0;
                mBombIndex = 0;
                mCasting = false;

                TimerManager.Once(eTimerName.BossDragonDropBat, 1000, true, DropBat);

                return;
            }

            List<Vector3> list = bombList[mBombStage];
            //放置结束
            if (mBombIndex < 0 || mBombIndex >= list.Count)
            {
                // A stage change uses up its own tick without placing a bomb.
                mBombIndex = 0;
                mBombStage = mBombStage + 1;
                return;
            }

            GameObject go;
            // If the bomb prefab doesn't load, mBombIndex isn't advanced, so the next tick tries
            // the same point again.
            if (LoadHelper.LoadRes<GameObject>(Global.ItemDirPath, "BatBomb", out go) == false)
            {
                return;
            }

            GameObject batBomb = GameObject.Instantiate(go);
            SceneBatBomb sbb = batBomb.GetComponent<SceneBatBomb>();
            sbb.OnInit();
            Singleton<FightManager>.Instance.AddItem(sbb);
            batBomb.transform.localPosition = list[mBombIndex];

            Singleton<ValroVo.Audio.AudioManager>.Instance.PlaySound(ValroVo.Audio.ESoundName.DropBat);

            // When the bomb's non-looping attack clip ends, its rect is tested against the hero's
            // attack rect, and the bomb is destroyed whether it hit or not.
            sbb.PlayAnimation("attack", false, (param_t) =>
            {
                var player = Singleton<FightManager>.Instance.CurrentHero;
                if (player)
                {
                    Transform player_attack_t = player.transform.Find("attack");
                    Rect rect = player_attack_t.GetComponent<RectTransform>().rect;
                    // The rect sizes come from the RectTransforms; only the centers are moved, to
                    // the hero position plus the attack child's offset and to the bomb position.
                    rect.center = player.transform.localPosition + player_attack_t.transform.localPosition;

                    Rect rect2 = batBomb.GetComponent<RectTransform>().rect;
                    rect2.center = batBomb.transform.localPosition;

                    if (rect2.Overlaps(rect))
                    {
                        player.BeAttacked(sbb);
                        Singleton<ValroVo.Audio.AudioManager>.Instance.PlaySound(ValroVo.Audio.ESoundName.Bomb);
                    }
                }

                Singleton<FightManager>.Instance.DestoryItem(sbb);
            });
            mBombIndex++;
        }

        private void DropBat(params object[] param)
        {
            //放蝙蝠
            GameObject go;
            // If the bat prefab doesn't load, no timer is scheduled and the attack cycle stops
            // here.
            if (LoadHelper.LoadRes<GameObject>(Global.ItemDirPath, "DropBat", out go) == false)
            {
                return;
            }

            GameObject batgo = GameObject.Instantiate(go);
            mDropBat = batgo.GetComponent<SceneDropBat>();
            Singleton<FightManager>.Instance.AddItem(mDropBat);

            // The bat receives a reference to this boss before its drop animation starts.
            mDropBat.SetBoss(this);
            mDropBat.PlayDropBatAni();

            //播放放蝙蝠的动画
            PlayAnimationAttack();
            StopAllEffect();
            effectAccumulate.PlayEffect();

            //4秒后，蝙蝠会自动销毁，然后发射火焰
            TimerManager.Once(eTimerName.BossDragonDropBatClear, 4000, true, DropBatClear);

        }

        private void DropBatClear(params object[] param)
        {
            // If the bat is already gone, whether null or destroyed, the method returns without
            // starting the fire volley or calling CastSkill.
            if (!mDropBat)
            {
                return;
            }
            Singleton<FightManager>.Instance.DestoryItem(mDropBat);

            PrepareSpittingFire();
        }


        private void PrepareSpittingFire()
        {
            PlayAnimationAttack();
            StopAllEffect();
            effectFire.PlayEffect();

            //预备下火
            mFireNum = 0;
            // mFireNum is reset just before the loop starts, so each volley counts from zero.
            TimerManager.Loop(eTimerName.BossDragonSpittingFire, 500, OnSpittingFire);
        }

        /// <summary>
        /// 发射火焰
        /// </summary>
        /// <param name="param"></param>
        private void OnSpittingFire(params object[] param)
        {
            // Example: ticks 1 to 30 each launch one fireball; tick 31 finds mFireNum at 30, stops
            // the loop and calls CastSkill.
            if (mFireNum >= FireMaxNum)
            {
                TimerManager.Clear(eTimerName.BossDragonSpittingFire, OnSpittingFire);

                CastSkill();

                return;
            }

            GameObject go;
            if (LoadHelper.LoadRes<GameObject>(Global.ItemDirPath, "Fire", out go) == false)
            {
                // A failed load returns without counting, so the volley still ends only after 30
                // fireballs have launched.
                return;
            }
            GameObject fireGameObject = GameObject.Instantiate(go);
            SceneFire sf = fireGameObject.GetComponent<SceneFire>();
            Singleton<FightManager>.Instance.AddItem(sf);
            // Fireballs start at the boss's local position.
            fireGameObject.transform.localPosition = transform.localPosition;

            sf.PlayEffectFire();

            MoveFire(sf);

            mFireNum++;
        }

        private void MoveFire(SceneFire sf)
        {
            if (sf == null)
            {
                return;
            }

            // x is drawn from a range that reaches 100 units past each screen side, and y lies 200
            // units below the bottom edge. Example: with ScreenWidth 1080 and ScreenHeight 1920,
            // the x bounds are -640 and 640 and y is -1160.
            Vector3 target = new Vector3(UnityEngine.Random.Range(-Global.ScreenWidth / 2 - 100, Global.ScreenWidth / 2 + 100), -Global.ScreenHeight / 2 - 200, 0);

            var tween = sf.transform.DOLocalMove(target, 3);
            // The flight is linear and lasts three seconds; the item is destroyed when it arrives.
            tween.SetEase(Ease.Linear);
            tween.onComplete = () =>
            {
                Singleton<FightManager>.Instance.DestoryItem(sf);
            };
        }

        #region 动画

        private void StopAllEffect()
        {
            // Callers stop all six effects this way, then start the single effect they need.
            effectAccumulate.StopEffect();
            effectFire.StopEffect();
            effectDizzy.StopEffect();
            effectBomb.StopEffect();
            effectDead.StopEffect();
            effectBeattack.StopEffect();
        }

        /// <summary>
        /// 默认动画
        /// </summary>
        private void PlayAnimationIdle()
        {
            PlayAnimation("idle");
        }

        private void PlayAnimationDizzy()
        {
            // The clip plays without looping, so its end reaches OnAnimationComplete, which then
            // starts effectDizzy.
            PlayAnimation("dizzy", false);
        }

        private void PlayAnimationAttack()
        {
            PlayAnimation("attack");
        }

        private void PlayAnimationDead()
        {
            // No Spine clip plays here; death is shown only by effectDead.
            StopAllEffect();
            effectDead.PlayEffect();
        }

        /// <summary>
        /// 眩晕动画状态播放完毕
        /// </summary>
        private void DizzyAnimationComplete()
        {
            StopAllEffect();
            effectDizzy.PlayEffect();
        }

        #endregion
    }
}
