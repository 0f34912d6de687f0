/*
 * Base behaviour for scene monsters. InitEnemyInfo copies config stats, picks an AI by enemy type,
 * starts a frame-loop timer that drives it, and loads the player's chosen hit effect. Player hits
 * drain hp one point at a time and can open a QTE game, remove a shield, set off a delayed bomb
 * blast or pause the game, while item hits kill outright. MoveNearScreen walks the enemy to a line
 * near the bottom: a bomb enemy dies there at once, and any other type starts a 1.5 second
 * bullet-time fall that hurts the hero. Every death goes through OnDie, which blocks re-entry, and
 * ends in OnEnemyDeathOver after a timer.
 */
using static AutoConfig;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using ValroVo.AI;
using ValroVo.MEvent;
using ValroVo.SceneObj;
using ValroVo.Timer;
using ValroVo.Utils;
using ValroVo.Audio;

namespace ValroVo.SceneObj
{
    public class SceneEnemy : SceneCharacter
    {
        [SerializeField]
        private eEnemyType enemyType;

        [SerializeField]
        protected SceneEffect effectBeattackMonster;//受伤特效

        [SerializeField]
        protected SceneEffect effectDeadMonster;//死亡特效


        #region 参数
        //死亡点距屏幕底部的距离
        private readonly float DeadPointDistance = 200.0f;
        //子弹时间
        private readonly float BulletTime = 1.5f;

        //怪物id
        protected int mEnemyId;

        //QTE游戏
        protected float mQteHp;
        /// <summary>
        /// Set when hp falls to mQteHp; while it is true, player hits are ignored. RecoverHp or
        /// OnDie clears it.
        /// </summary>
        protected bool mInQteGame;

        //怪提供的能量
        protected int mSoul;

        //是否是Boss
        protected bool mIsBoss;

        //移动状态
        EMotionState mMotionState;

        //组id
        int mGroupId;

        /// <summary>
        /// This is an instance of the player's selected hit effect, parented to this enemy. It
        /// stays null when the effect id or resource is missing, and callers check it before
        /// playing.
        /// </summary>
        protected SceneEffect mEffectHit;//受伤

        #endregion

        /// <summary>
        /// MoveNearScreen uses this spawn y, not the current transform, to work out the walk
        /// duration.
        /// </summary>
        Vector2 mBeginPosition;

        public int EnemyId
        {
            get
            {
                return mEnemyId;
            }
        }

        public eEnemyType EnemyType
        {
            get
            {
                return enemyType;
            }
        }

        public EMotionState MotionState
        {
            get
            {
                return mMotionState;
            }
        }

        public int Soul
        {
            get
            {
                return mSoul;
            }
        }

        public bool IsBoss
        {
            get
            {
                return mIsBoss;
            }
        }

        public int GroupId
        {
            get
            {
                return mGroupId;
            }

            set
            {
                mGroupId = value;
            }
        }

        //缓动
        Tween mTween;

        /// <summary>
        /// 初始化怪物
        /// </summary>
        /// <param name="enemyId"></param>
        /// <param name="position"></param>
        /// <param name="config"></param>
        public virtual void InitEnemyInfo(int enemyId, Vector2 position, o_config_monster config)
        {
            OnInit();

            mEntityName = config.name;
            // hp and max hp both start at config.hp; RecoverHp later restores mHp to this max.
            mHp = config.hp;
            mMaxHp = config.hp;
            mSpeed = config.speed;
            mSoul = config.soul;

            mEnemyId = enemyId;

            // A qteHp of 0 or less turns the QTE off, because BeAttackByPlayer requires it to be
            // positive.
            mQteHp = config.qteHp;

            mInQteGame = false;

            mBeginPosition = position;

            mLogicResult = ELogicResult.Stand;

            mMotionState = EMotionState.Run;

            CreateAI();

            //设置受伤特效
            InitHitEffect();
        }


        /// <summary>
        /// 创建AI
        /// </summary>
        private void CreateAI()
        {
            // Six types get EnemyAIRun and Miner gets EnemyAIMiner; any other type leaves mAI
            // unset, which EnemyThink handles by skipping the call.
            switch (enemyType)
            {
                case eEnemyType.Common:
                case eEnemyType.Bomb:
                case eEnemyType.Giant:
                case eEnemyType.Gallop:
                case eEnemyType.Shield:
                case eEnemyType.Gallop2:
                    mAI = new EnemyAIRun(this);
                    break;
                case eEnemyType.Miner:
                    mAI = new EnemyAIMiner(this);
                    break;
            }

            // The think timer is registered for every type and ticks every Global.EnemyThinkFrame
            // frames; OnRelease clears it.
            TimerManager.FrameLoop(eTimerName.EnemyAI, Global.EnemyThinkFrame, EnemyThink);
        }

        //读取角色受伤特效
        private void InitHitEffect()
        {
            // The player's stored hit-effect id selects an entry in the effect config; a missing
            // entry or a missing resource leaves mEffectHit null.
            var user = Singleton<StorageManager>.Instance.GetStorageData();
            var effectMap = Singleton<ConfigManager>.Instance.GetConfig().o_config_effect_map;
            if (effectMap.TryGetValue(user.CurrentHitEffect, out var effect))
            {
                if (LoadHelper.LoadRes<GameObject>(Global.RoleEffectDirPath, effect.resName, out GameObject go))
                {
                    GameObject effectgo = GameObject.Instantiate(go);
                    // The effect is parented with worldPositionStays false and then zeroed, so it
                    // sits on the enemy's origin and moves with it.
                    effectgo.transform.SetParent(this.transform, false);
                    effectgo.transform.localPosition = Vector3.zero;
                    mEffectHit = effectgo.GetComponent<SceneEffect>();
                }
            }
        }

        /// <summary>
        /// AI
        /// </summary>
        /// <param name="param"></param>
        private void EnemyThink(params object[] param)
        {
            // AI ticks are skipped while SummonControl is set and after death, but the timer keeps
            // running.
            if (Singleton<GameManager>.Instance.SummonControl)
            {
                return;
            }
            if (!mAlive)
            {
                return;
            }
            if (mAI != null)
            {
                mAI.AI();
            }
        }

        protected override void OnRelease()
        {
            // Only the death and AI timers are cleared here; the boss subclass calls this first
            // and then clears its own timers.
            TimerManager.Clear(eTimerName.EnemyDeathOver, OnEnemyDeathOver);
            TimerManager.Clear(eTimerName.EnemyAI, EnemyThink);
        }

        /// <summary>
        /// 玩家远程攻击
        /// </summary>
        /// <param name="player"></param>
        public virtual void BeAttackByPlayer(ScenePlayer player)
        {
            // base.BeAttacked runs before the guards, so it runs even for dead, QTE or underground
            // enemies.
            Debug.LogFormat("{0}:BeAttackByPlayer", GetType().Name);
            base.BeAttacked();

            if (!mAlive)
            {
                return;
            }

            if (mInQteGame)
            {
                return;
            }

            // ChangeMotionState switches an enemy underground, and underground enemies can't be
            // hit by the player.
            if (mMotionState == EMotionState.Undergroud)
            {
                return;
            }

            Singleton<AudioManager>.Instance.PlaySound(ESoundName.MonsterBeattack);

            if (effectBeattackMonster)
            {
                effectBeattackMonster.PlayEffect();
            }

            if (mEffectHit)
            {
                mEffectHit.PlayEffect();
            }

            mHp--;

            // Example: with config hp 5 and qteHp 3, the second hit takes hp to 3, opens the QTE
            // and returns, so the bomb and giant handling is skipped for that hit. After RecoverHp
            // sets hp back to 5, the QTE opens again when hp falls to 3.
            if (mQteHp > 0 && mQteHp == mHp)
            {
                mInQteGame = true;
                QteGameEnter();
                return;
            }
            else
            {
                //在最后一次打到盾牌怪
                if (mHp == 1 && this.enemyType == eEnemyType.Shield)
                {
                    // A shield enemy loses its shield on the hit that leaves it at 1 hp; the next
                    // hit takes the death branch.
                    OnShieldDestroy();
                }
                else if (mHp <= 0)
                {
                    mHp = 0;

                    // After a kill the game pauses once, using the moving variant when the player
                    // isn't standing.
                    OnDie();
                    if (player.IsInStandState())
                    {
                        Singleton<GameManager>.Instance.OnGamePauseOnce();
                    }
                    else
                    {
                        Singleton<GameManager>.Instance.OnGamePauseMoveOnce();
                    }

                }
            }

            // This code runs on every hit that doesn't open a QTE, including the killing one. A
            // bomb enemy always blasts 410 ms later, and a giant pauses movement on every such
            // hit.
            if (enemyType == eEnemyType.Bomb)
            {
                //炸弹怪爆炸
                TimerManager.Once(eTimerName.AttackBombDelay, 410, true, (param_t) =>
                {
                    if (player)
                    {
                        player.BeAttacked(this);
                    }
                    Singleton<AudioManager>.Instance.PlaySound(ESoundName.Bomb);
                    //清除屏幕中炸弹怪以外的所有怪
                    Singleton<EventManager>.Instance.Fire(eEventType.ClearScreenEnemy, player);
                });
            }
            else if (enemyType == eEnemyType.Giant)
            {
                //停顿游戏
                Singleton<GameManager>.Instance.OnGamePauseMoveOnce();
            }
        }

        /// <summary>
        /// 怪物死亡条件1：被子弹击中
        /// </summary>
        /// <param name="item"></param>
        public void BeAttacked(SceneItem item)
        {
            // Any item hit kills at once, whatever the hp, QTE or motion state, and the kill is
            // reported as a darts kill.
            base.BeAttacked();

            if (!mAlive)
            {
                return;
            }
            Singleton<AudioManager>.Instance.PlaySound(ESoundName.MonsterBeattack);

            OnDie(false, true);
        }

        private void QteGameEnter()
        {
            Singleton<GameManager>.Instance.OnGamePause(false);
            Singleton<QteGameCtrl>.Instance.OpenQteGameView(SceneObjKey);
        }

        //销毁盾牌
        private void OnShieldDestroy()
        {
            // If the shield child is absent, nothing happens.
            Transform shield_t = transform.Find("AnimationRoot/shield");
            if (shield_t)
            {
                Destroy(shield_t.gameObject);
            }
        }

        public void MoveNearScreen()
        {
            // Example: a real height of 1920 puts the dead point at -960 + 200 = -760. An enemy
            // spawned at y 960 with speed 172 covers the distance of 1720 in 10 seconds, so mSpeed
            // is in units per second.
            float deadPoint = -GameMath.GetRealSize().y / 2 + DeadPointDistance;
            float dis = Mathf.Abs(deadPoint - mBeginPosition.y);
            mTween = transform.DOLocalMoveY(deadPoint, dis / mSpeed);
            mTween.SetEase(Ease.Linear);
            // Reaching the line runs OnMoveComplete.
            mTween.OnComplete(OnMoveComplete);

            if (mAnimator)
            {
                mAnimator.Play("run");
            }
            mMoving = true;
        }

        //恢复QTE状态
        public void RecoverHp()
        {
            mInQteGame = false;
            mHp = mMaxHp;
        }

        /// <summary>
        /// 死亡类型
        /// </summary>
        /// <param name="boom"></param>
        /// <param name="darts"></param>
        public virtual void OnDie(bool boom = false, bool darts = false)
        {
            // Alive is checked and mAlive is cleared first, so a second death call from another
            // path (an item hit, bullet time or the bomb line) does nothing.
            if (!Alive)
            {
                return;
            }
            mAlive = false;
            mInQteGame = false;

            // The walk or bullet-time tween is stopped so neither completion fires after death.
            if (mTween != null)
            {
                mTween.Kill(false);
            }

            if (enemyType == eEnemyType.Giant)
            {
                if (effectDeadMonster)
                {
                    effectDeadMonster.PlayEffect();
                }

                Singleton<FightManager>.Instance.PlayerKillMonster(transform.localPosition);
                // A giant waits 2000 ms for the kill animation before the usual death steps; the
                // touch lock PlayerKillMonster sets ends with it (nothing else releases it).
                TimerManager.Once(eTimerName.PlayKillAni, 2000, true, (param_t) =>
                {
                    Singleton<GameManager>.Instance.OnReleaseTouchLimit();
                    OnDieLater(boom, darts);
                });
            }
            else
            {
                OnDieLater(boom, darts);
            }
        }

        private void OnDieLater(bool boom = false, bool darts = false)
        {
            if (mAnimator)
            {
                // The death clip restarts from time 0 on layer 0.
                mAnimator.Play("death", 0, 0);
            }

            // After 1000 ms, OnEnemyDeathOver removes the enemy and spawns the soul coin.
            TimerManager.Once(eTimerName.EnemyDeathOver, 1000, true, OnEnemyDeathOver);

            // A bomb enemy plays its death effect only when killed by the player; when it dies at
            // the bottom line with boom true, the effect is skipped.
            if (enemyType == eEnemyType.Bomb && !boom)
            {
                if (effectDeadMonster)
                {
                    effectDeadMonster.PlayEffect();
                }
            }

            //销毁
            if (!darts)
            {
                // darts selects KillEnemyByDarts, which the item-hit path uses.
                Singleton<FightManager>.Instance.KillEnemy(this);
            }
            else
            {
                Singleton<FightManager>.Instance.KillEnemyByDarts(this);
            }

            // boom is also true when a non-bomb enemy dies at the end of bullet time, so that path
            // also reports OnBombMonsterDead and skips the camera shake.
            if (boom)
            {
                Singleton<TaskManager>.Instance.OnBombMonsterDead();
            }
            else
            {
                //非炸弹怪爆炸震动屏幕
                Singleton<GameManager>.Instance.ShakeCamera();
            }

            Singleton<EventManager>.Instance.Fire(eEventType.EnemyDie, SceneObjKey);

            Singleton<TaskManager>.Instance.OnMonsterDead(mEnemyId);
        }

        //怪物死亡完成
        protected void OnEnemyDeathOver(params object[] param)
        {
            // The boss shares this method and schedules it after 3000 ms instead of 1000 ms.
            Singleton<FightManager>.Instance.ClearEnemy(this);

            Singleton<AudioManager>.Instance.PlaySound(ESoundName.SoulCoin);

            GameObject go = Singleton<EffectManager>.Instance.PlayEffect(EEffectName.SoulCoin);
            // The soul coin effect starts from the enemy's position.
            go.GetComponent<EffectSoulCoin>().SetPoints(transform.localPosition);

            if (Singleton<GameManager>.Instance.CurrentLevel == 0)
            {
                Singleton<GuideCtrl>.Instance.OnEnemyDead(SceneObjKey);
            }

            Singleton<EventManager>.Instance.Fire(eEventType.EnemyDieAndClear, SceneObjKey);
        }

        /// <summary>
        /// 怪物死亡条件2：到达死亡区域
        /// </summary>
        private void OnMoveComplete()
        {
            // A bomb enemy reaching the line dies at once without harming the hero; any other type
            // starts bullet time.
            if (enemyType == eEnemyType.Bomb)
            {
                OnDie(true, false);
                return;
            }

            // Touch is locked and all enemy tweens are paused before this enemy's final fall
            // begins.
            Singleton<GameManager>.Instance.OnTouchLimit();
            //怪物爆炸,子弹时间
            Singleton<FightManager>.Instance.AllEnemyTweenPause();
            GameObject effect = Singleton<EffectManager>.Instance.PlayEffect(EEffectName.BulletTime);
            effect.transform.localPosition = new Vector3(transform.localPosition.x, 0);
            var moveY = -GameMath.GetRealSize().y / 2;
            // This tween is created and stored in mTween after AllEnemyTweenPause has run. It
            // moves the enemy from the line to the bottom edge in 1.5 s, for example from -760 to
            // -960 at height 1920, and OnDie kills it if the enemy dies first.
            TweenerCore<Vector3, Vector3, VectorOptions> tween = transform.DOLocalMoveY(moveY, BulletTime);
            mTween = tween;
            tween.SetEase(Ease.Linear);
            tween.OnComplete(() =>
            {
                // On landing the hero is hit, the enemy dies with boom true, and the bullet-time
                // effect is replaced by a hit effect at the same x.
                Singleton<FightManager>.Instance.CurrentHero.BeAttacked(this);
                OnDie(true);
                Singleton<EffectManager>.Instance.DestoryEffect(effect);
                Singleton<EffectManager>.Instance.PlayEffect(EEffectName.MonsterHit).transform.localPosition = new Vector3(transform.localPosition.x, 0);
            });
        }

        /// <summary>
        /// 改变怪物移动状态
        /// </summary>
        public void ChangeMotionState()
        {
            // Only Run and Undergroud toggle; any other state is left unchanged. Both
            // AnimationRoot and AnimationRoot2 must exist, because a missing child would make the
            // SetActive call fail.
            var animationRoot = transform.Find("AnimationRoot");
            var animationRoot2 = transform.Find("AnimationRoot2");
            switch (mMotionState)
            {
                case EMotionState.Run:
                    mMotionState = EMotionState.Undergroud;
                    animationRoot.gameObject.SetActive(false);
                    animationRoot2.gameObject.SetActive(true);
                    break;
                case EMotionState.Undergroud:
                    mMotionState = EMotionState.Run;
                    animationRoot.gameObject.SetActive(true);
                    animationRoot2.gameObject.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// 新手引导中重置怪物动画
        /// </summary>
        public void GuidePlayAnimationRun()
        {
            if (mAnimator)
            {
                mAnimator.Play("run");
            }
        }

        public void OnTweenPause()
        {
            // Pause and resume do nothing before the first tween exists, and otherwise act on
            // whichever tween mTween last held.
            if (mTween != null)
            {
                mTween.Pause();
            }
        }

        public void OnTweenResume()
        {
            if (mTween != null)
            {
                mTween.Play();
            }
        }
    }
}
