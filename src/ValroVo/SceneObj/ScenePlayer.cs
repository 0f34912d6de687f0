/*
 * Drives the player character: it reads taps each frame, turns them into a sword slide or a darts
 * throw through a five-state machine, and resolves hits in both directions. A sword tap enters
 * Attack, which slides toward the tap in a two-stage tween, hits enemies near the path, then
 * returns to Stand on a timer. In sword mode, each frame also overlaps an "attack" child rect with
 * enemy rects. Being hit costs a shield or a hit point, then locks touch and grants brief
 * invincibility, both released by timers. OnInit fills the animation names and the attack mode
 * that Update relies on.
 */
using System.Collections.Generic;
using UnityEngine;
using ValroVo;
using DG.Tweening;
using ValroVo.MEvent;
using ValroVo.Timer;
using ValroVo.Utils;
using System.Linq;
using ValroVo.Audio;
using Spine.Unity;
using StateMachine;


namespace ValroVo.SceneObj
{
    public class ScenePlayer : SceneCharacter
    {
        /// <summary>
        /// Tag passed to the state machine for its sink and every state.
        /// </summary>
        private readonly string mTag = "ScenePlayer";

        /// <summary>
        /// Extra length added to each slide beyond the tapped point when extension is on.
        /// </summary>
        private readonly float MinDistance = 250f;

        /// <summary>
        /// Without a shield, two hits kill the player.
        /// </summary>
        private readonly int DefaultPlayerHp = 2;
        /// <summary>
        /// An enemy within this distance of the slide segment is hit by OnAttack.
        /// </summary>
        private readonly float mCollisionRange = 80f;

        /// <summary>
        /// Delay in milliseconds after a slide finishes before returning to Stand.
        /// </summary>
        private readonly uint AttackAniTime = 350;

        [SerializeField]
        private SceneEffect effectShield;

        private int mHeroId;
        private AutoConfig.eAttackState mAttackState;

        private string mStandAni;
        private string mAttackAni;
        private string mAttackReverseAni;
        private string mShootAni;
        private string mKillAni;
        private string mDartsName;

        private SceneEffect mEffectAura;

        private Vector2 mLastPosition;
        private Vector2 mClickPosition;
        private Sequence mMoveTweenSeq;

        /// <summary>
        /// Time, in TimeUtils.Now units, before which the role voice is not replayed.
        /// </summary>
        private long mPlayRoleSound;
        private bool mInvincible;

        /// <summary>
        /// Guide moves set this to false, and it stays false until GuideMove is called with true.
        /// </summary>
        private bool mNeedExtendDistance = true;
        /// <summary>
        /// Keys of enemies already hit since the last tap. Both OnAttack and CheckAttackRange use
        /// it so a slide hits each enemy once.
        /// </summary>
        private readonly List<int> mAttachIds = new List<int>();
        /// <summary>
        /// Set when a thorny boss has hurt the player during the current overlap. It is cleared
        /// when the boss no longer overlaps.
        /// </summary>
        private bool mAttachBoss;

        /// <summary>
        /// Created on the first slide and reused for later ones.
        /// </summary>
        private GameObject mEffectClickGround;

        private void Update()
        {
            // Outside a running game, there is neither input nor hit checking.
            if (!Singleton<GameManager>.Instance.InGame)
            {
                return;
            }

            // Taps are ignored during the guide and while touch is locked after a hit.
            if (!Singleton<GuideCtrl>.Instance.InGuide &&
                !Singleton<GameManager>.Instance.TouchLimit)
            {
                if (Input.touchCount > 0)
                {
                    // A touch over UI leaves Update entirely, so the overlap check at the end is
                    // also skipped for that frame.
                    if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                    {
                        return;
                    }
                }

                if (Input.touchCount > 0 &&
                    Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    mClickPosition = GameMath.ChangePosition(Input.mousePosition);

                    // Each new tap lets already-hit enemies be hit again by the new slide.
                    ClearAttachIds();

                    if (!Singleton<QteGameCtrl>.Instance.InQteGame)
                    {
                        // The role voice plays at most once per 1500 units of TimeUtils.Now, and
                        // never during a QTE game.
                        if (TimeUtils.Now > mPlayRoleSound)
                        {
                            Singleton<AudioManager>.Instance.PlayRoleSound(mHeroId);
                            mPlayRoleSound = TimeUtils.Now + 1500;
                        }
                    }

                    switch (mAttackState)
                    {
                        case AutoConfig.eAttackState.Sword:
                            {
                                mStateMachine.ChangeState(GameUtils.GetEnumString(EHeroState.Attack));
                            }
                            break;
                        case AutoConfig.eAttackState.Darts:
                            {
                                mStateMachine.ChangeState(GameUtils.GetEnumString(EHeroState.Shoot));
                            }
                            break;
                    }
                }
            }

            // The overlap check also runs during the guide; only the touch lock stops it.
            if (!Singleton<GameManager>.Instance.TouchLimit)
            {
                if (mAttackState == AutoConfig.eAttackState.Sword)
                {
                    CheckAttackRange();
                }
            }
        }

        #region sceneobj
        /// <summary>
        /// Must be called before input is handled. It sets hit points, looks up the animation and
        /// darts names for the hero, and picks sword or darts from the current wave. If the hero id
        /// has no config entry, the names stay null.
        /// </summary>
        public void OnInit(int heroId)
        {
            Debug.LogFormat("{0}:OnInit",GetType().Name);

            base.OnInit();

            mHeroId = heroId;

            mHp = DefaultPlayerHp;
            mMaxHp = DefaultPlayerHp;

            AutoConfig.o_config_role data;

            if (Singleton<ConfigManager>.Instance.GetConfig().o_config_role_map.TryGetValue(mHeroId, out data))
            {
                mStandAni = data.standAni;
                mAttackAni = data.attackAni;
                mAttackReverseAni = data.attackReverseAni;
                mShootAni = data.shootAni;
                mKillAni = data.killAni;
                mDartsName = data.dartsName;
            }

            mAttackState = Singleton<GameManager>.Instance.CurrentWaveInfo.Darts ?
                AutoConfig.eAttackState.Darts :
                AutoConfig.eAttackState.Sword;

            InitRoleEffect();
        }


        /// <summary>
        /// Handles a hit from se. The steps run in order: skip if invincible, pause any slide,
        /// clear enemies on screen, then take the shield or one hit point. If the player survives,
        /// touch is locked and item tweens are paused for 1000 ms. The player also becomes
        /// invincible for 1500 ms with the shield effect shown. On death the method returns early,
        /// so no lock or invincibility is applied.
        /// </summary>
        public void BeAttacked(SceneEntity se)
        {
            if (mInvincible)
            {
                return;
            }

            Debug.LogFormat("{0}:BeAttacked",GetType().Name);

            // The slide pauses for 1 s, and the resume timer reads the field when it fires, so it
            // resumes whichever sequence is stored then, if a kill or darts move left one.
            if (mMoveTweenSeq != null)
            {
                mMoveTweenSeq.Pause();
                TimerManager.Once(eTimerName.PlayerMoveResume, 1000, true,
                    ((object[] param) =>
                    {
                        mMoveTweenSeq?.Play();
                    }));
            }

            Singleton<EventManager>.Instance.Fire(eEventType.ClearScreenEnemy);
            Singleton<EventManager>.Instance.Fire(eEventType.PlayerBeattack);

            // An active shield absorbs the hit completely, and hit points stay unchanged.
            if (Singleton<GameManager>.Instance.ShieldValue)
            {
                 Singleton<GameManager>.Instance.ClearShield();
            }
            else
            {
                mHp -= 1;

                if (mHp <= 0)
                {
                    mHp = 0;
                    OnDie();

                    // Records the name of the entity that dealt the killing hit.
                    Singleton<GameManager>.Instance.RecordKillPlayerMonsterName(se.EntityName);
                    return;
                }
            }

            Singleton<EventManager>.Instance.Fire(eEventType.PlayerHpChange);
            Singleton<GameManager>.Instance.OnTouchLimit();
            Singleton<FightManager>.Instance.AllItemTweenPause();
            TimerManager.Once(eTimerName.BeAttackTouchLimit, 1000, true, OnBeAttackTouchLimit);

            // Invincibility outlasts the 1000 ms touch lock by 500 ms.
            mInvincible = true;
            effectShield.PlayEffect();
            TimerManager.Once(eTimerName.PlayerInvincibleCancel, 1500, true,OnCancelInvincible);
        }

        /// <summary>
        /// Timer callback that ends invincibility. It hides the shield effect only if that effect
        /// still exists.
        /// </summary>
        private void OnCancelInvincible(object[] param)
        {
            mInvincible = false;

            if (effectShield)
            {
                effectShield.StopEffect();
            }
        }

        /// <summary>
        /// True while no hit has been taken since init or the last RecoverHp.
        /// </summary>
        public bool FullHp()
        {
            return mHp == mMaxHp;
        }

        /// <summary>Back to full hit points, as after a revive.</summary>
        public void RecoverHp()
        {
            mHp = mMaxHp;
            Singleton<EventManager>.Instance.Fire(eEventType.PlayerHpChange);
        }

        /// <summary>
        /// Darts mode also snaps the character to the shooting point. Sword mode leaves the
        /// position unchanged.
        /// </summary>
        public void SetAttackMode(bool isSword)
        {
            Debug.LogFormat("{0}:SetAttackMode", GetType().Name);

           mAttackState = isSword ? AutoConfig.eAttackState.Sword : AutoConfig.eAttackState.Darts;

            if (!isSword)
            {
                MoveToShootPoint();
            }
        }

        public bool CheckAttackModeDarts()
        {
            return mAttackState == AutoConfig.eAttackState.Darts;
        }

        #region release
        /// <summary>
        /// Cancels every pending timer of this player so none fires after release. The move-resume
        /// timer uses an inline lambda that can't be named, so it is cleared with ClearAll.
        /// </summary>
        protected override void OnRelease()
        {
            Debug.LogFormat("{0}:OnRelease", GetType().Name);
            TimerManager.Clear(eTimerName.HeroAttackAniOver, OnHeroAttackAniOver);
            TimerManager.Clear(eTimerName.BeAttackTouchLimit, OnBeAttackTouchLimit);
            TimerManager.Clear(eTimerName.PlayerInvincibleCancel, OnCancelInvincible);
            TimerManager.ClearAll(eTimerName.PlayerMoveResume);
        }
        #endregion

        #region state
        /// <summary>
        /// Builds the Stand, Attack, Shoot, Death and Kill states and starts in Stand. Only Stand
        /// cannot be re-entered, so repeated taps restart Attack or Shoot each time.
        /// </summary>
        protected override void InitGameStateMachine()
        {
            Debug.LogFormat("{0}:InitGameStateMachine", GetType().Name);
            base.InitGameStateMachine();

            mStateMachine = new GameStateMachine();
            mStateMachine.CreateSink(mTag);

            // execute 0
            StateMachineState stand = mStateMachine.CreateNormalState(GameUtils.GetEnumString(EHeroState.Stand),mTag);
            stand.SetCallbackAsMultiFuctions(new dealStateEnterHandle(StandEnter), new dealStateExcuteHandle(StandUpdate),new dealStateExitHandle(StandExit));
            stand.SetStateCanReEnter(false);

            // execute 1
            StateMachineState attack = mStateMachine.CreateNormalState(GameUtils.GetEnumString(EHeroState.Attack), mTag);
            attack.SetCallbackAsMultiFuctions(new dealStateEnterHandle(AttackEnter), new dealStateExcuteHandle(AttackUpdate),new dealStateExitHandle(AttackExit));
            attack.SetStateCanReEnter(true);

            // execute 2
            StateMachineState shoot = mStateMachine.CreateNormalState(GameUtils.GetEnumString(EHeroState.Shoot), mTag);
            shoot.SetCallbackAsMultiFuctions(new dealStateEnterHandle(ShootEnter), new dealStateExcuteHandle(ShootUpdate),new dealStateExitHandle(ShootExit));
            shoot.SetStateCanReEnter(true);

            // execute 3
            StateMachineState death = mStateMachine.CreateNormalState(GameUtils.GetEnumString(EHeroState.Death), mTag);
            death.SetCallbackAsMultiFuctions(new dealStateEnterHandle(DeathEnter), new dealStateExcuteHandle(DeathUpdate),new dealStateExitHandle(DeathExit));
            death.SetStateCanReEnter(true);

            // execute 4
            StateMachineState kill = mStateMachine.CreateNormalState(GameUtils.GetEnumString(EHeroState.Kill), mTag);
            kill.SetCallbackAsMultiFuctions(new dealStateEnterHandle(KillEnter), new dealStateExcuteHandle(KillUpdate),new dealStateExitHandle(KillExit));
            kill.SetStateCanReEnter(true);


            mStateMachine.ChangeState(GameUtils.GetEnumString(EHeroState.Stand), false);
        }

        #region stand
        /// <summary>
        /// Restarts the stand animation from its first frame.
        /// </summary>
        private void StandEnter(string stateName)
        {
            Debug.LogFormat("{0}:StandEnter", GetType().Name);
            if (mAnimator)
            {
                mAnimator.Play(mStandAni, 0, 0);
            }
        }

        private void StandUpdate(string stateName)
        {
        }

        private void StandExit(string stateName)
        {
        }
        #endregion

        #region attack
        /// <summary>
        /// Marks the character as moving and starts a slide to the last tapped or guide-set point.
        /// </summary>
        private void AttackEnter(string stateName)
        {
            Debug.LogFormat("{0}:AttackEnter", GetType().Name);
            if (!mMoving)
            {
                mMoving = true;
            }

            MoveToPoint(mClickPosition);
        }

        private void AttackUpdate(string stateName)
        {
        }

        private void AttackExit(string stateName)
        {
        }
        #endregion

        #region shoot
        /// <summary>
        /// Plays the throw animation from the start and launches one dart toward the stored point.
        /// </summary>
        private void ShootEnter(string stateName)
        {
            Debug.LogFormat("{0}:ShootEnter", GetType().Name);

            if (mAnimator)
            {
                mAnimator.Play(mShootAni, 0, 0);
            }

            ShootToPoint(mClickPosition);
        }

        private void ShootUpdate(string stateName)
        {
        }

        private void ShootExit(string stateName)
        {

        }
        #endregion

        #region death
        private void DeathEnter(string stateName)
        {
        }

        private void DeathUpdate(string stateName)
        {
        }

        private void DeathExit(string stateName)
        {
        }
        #endregion

        #region kill
        /// <summary>
        /// Stops any slide without completing it, so MoveComplete doesn't run and no
        /// return-to-Stand timer is set. PlayKillSound(6) then plays six hit sounds with camera
        /// shakes, 400 ms apart.
        /// </summary>
        private void KillEnter(string stateName)
        {
            Debug.LogFormat("{0}:KillEnter", GetType().Name);

            if (mMoveTweenSeq != null)
            {
                mMoveTweenSeq.Kill(false);
                mMoveTweenSeq = null;
            }

            if (mAnimator)
            {
                mAnimator.Play(mKillAni, 0, 0);
            }
            
            PlayKillSound(6);
        }

        private void KillUpdate(string stateName)
        {
        }

        private void KillExit(string stateName)
        {
        }

        /// <summary>
        /// Slides toward position in two tweens: 0.1 s to a point four fifths of the way, then 0.5
        /// s to the end, and MoveComplete runs last. For example, starting at (0,0) with a tap at
        /// (300,0) and extension on: the end becomes (550,0), the ready point (440,0), and OnAttack
        /// hits enemies within 80 of the segment from (0,0) to (440,0) at once.
        /// </summary>
        private void MoveToPoint(Vector2 position)
        {
            Debug.LogFormat("{0}:MoveToPoint", GetType().Name);
            
            mLastPosition = transform.localPosition;
            // The end point is extended first and then clamped, so the clamp always has the last
            // word.
            Vector2 animationEndPosition = mNeedExtendDistance ? ExtendDistance(position) : position;
            Vector2 completedPosition = CheckMovePosition(animationEndPosition);

            if (!mEffectClickGround)
            {
                mEffectClickGround = Singleton<EffectManager>.Instance.PlayEffect(EEffectName.ClickGround);
            }
            // The ground marker goes at the tapped point itself, not at the extended end.
            mEffectClickGround.transform.localPosition = position;
            mEffectClickGround.GetComponent<SceneEffect>().PlayEffect();

            Vector3 ReadyPosition = new Vector2(
                (4 * completedPosition.x + transform.localPosition.x) / 5,
                (4 * completedPosition.y + transform.localPosition.y) / 5);
            Tweener tweenerReady = transform.DOLocalMove(ReadyPosition, 0.1f, false)
                .SetUpdate(UpdateType.Normal, false)
                .SetEase(Ease.OutCubic);
            Tweener tweenerComplete = transform.DOLocalMove(completedPosition, 0.5f, false)
                .SetUpdate(UpdateType.Normal, false)
                .SetEase(Ease.OutCubic);
            // The earlier slide is killed without completing, so its MoveComplete never fires.
            if(mMoveTweenSeq != null)
            {
                mMoveTweenSeq.Kill(false);
                mMoveTweenSeq = null;
            }
            mMoveTweenSeq = DOTween.Sequence();
            mMoveTweenSeq.Append(tweenerReady);
            mMoveTweenSeq.Append(tweenerComplete);
            mMoveTweenSeq.AppendCallback(MoveComplete);

            // Moving left plays the attack animation; moving right or straight up or down plays
            // the reverse one.
            if (mAnimator)
            {
                if(transform.localPosition.x > completedPosition.x)
                {
                    mAnimator.Play(mAttackAni, 0, 0);
                }
                else
                {
                    mAnimator.Play(mAttackReverseAni, 0, 0);
                }
            }

            OnAttack(ReadyPosition);
            Singleton<AudioManager>.Instance.PlaySound(ESoundName.RoleSlide);
            //each time move add timer, then destroy and add new timer
            TimerManager.Clear(eTimerName.HeroAttackAniOver, OnHeroAttackAniOver);
        }

        /// <summary>
        /// Clamps a point into a box of GetRealSize centred on the origin. For example, a width of
        /// 1080 limits x to the range -540..540.
        /// </summary>
        private Vector2 CheckMovePosition(Vector2 position)
        {
            Vector2 size = GameMath.GetRealSize();

            position.x = Mathf.Max(position.x, - size.x / 2);
            position.x = Mathf.Min(position.x, size.x / 2);
            position.y = Mathf.Max(position.y, - size.y / 2);
            position.y = Mathf.Min(position.y, size.y / 2);
            return position;
        }

        /// <summary>
        /// Runs when a slide ends. In Kill or Shoot it stops there; otherwise Stand follows after
        /// AttackAniTime.
        /// </summary>
        private void MoveComplete()
        {
            Debug.LogFormat("{0}:MoveComplete", GetType().Name);
            mMoving = false;
            mMoveTweenSeq = null;

            if(mStateMachine.IsInState(GameUtils.GetEnumString(EHeroState.Kill)) ||
                mStateMachine.IsInState(GameUtils.GetEnumString(EHeroState.Shoot))
                )
            {
                return;
            }

            Debug.LogFormat("{0}:MoveComplete Over", GetType().Name);
            //change state after animation over
            TimerManager.Once(eTimerName.HeroAttackAniOver,AttackAniTime, true, OnHeroAttackAniOver);
        }

        /// <summary>
        /// Pushes position MinDistance further along the line from mLastPosition. For example, from
        /// (0,0) to (300,400), which is length 500, the result is (450,600). If the tap is at the
        /// start point, the normalized direction is zero and nothing is added.
        /// </summary>
        private Vector2 ExtendDistance(Vector2 position)
        {
            Debug.LogFormat("{0}:ExtendDistance", GetType().Name);
            Vector2 direction = new Vector2(
                position.x - mLastPosition.x,
                position.y - mLastPosition.y);
            Vector2 endDirection = direction + direction.normalized * MinDistance;
            return new Vector2(mLastPosition.x + endDirection.x, mLastPosition.y + endDirection.y);
        }

        /// <summary>
        /// Timer callback that returns the character to Stand after a slide.
        /// </summary>
        private void OnHeroAttackAniOver(object[] param)
        {
            Debug.LogFormat("{0}:OnHeroAttackAniOver", GetType().Name);
            mStateMachine.ChangeState(GameUtils.GetEnumString(EHeroState.Stand));
        }

        /// <summary>
        /// Builds the attack rect from the "attack" child, offset by the player's position, and
        /// tests it against each enemy rect centred on that enemy. A snapshot of the enemy
        /// dictionary is taken, so hits that add or remove enemies don't disturb the loop.
        /// </summary>
        private void CheckAttackRange()
        {
            Transform ta = transform.Find("attack");
            Rect ra = ta.GetComponent<RectTransform>().rect;
            ra.center = transform.localPosition + ta.localPosition;

            foreach (KeyValuePair<int, SceneEnemy> kv in Singleton<FightManager>.Instance.Enemys.ToArray())
            {
                var item = kv.Value;

                // Dead enemies are dropped from the hit list.
                if (!item.Alive)
                {
                    if (mAttachIds.Contains(item.SceneObjKey))
                    {
                        mAttachIds.Remove(item.SceneObjKey);
                    }
                    continue;
                }

                Rect r = item.transform.GetComponent<RectTransform>().rect;
                r.center = item.transform.localPosition;

                // A boss that has left the attack rect can hurt the player again on its next
                // overlap.
                if (!r.Overlaps(ra))
                {
                    if (item.IsBoss)
                    {
                        mAttachBoss = false;
                    }
                    continue;
                }

                if (!mAttachIds.Contains(item.SceneObjKey))
                {
                    // A boss with thorns hurts the player once per overlap, before the boss itself
                    // is hit.
                    if (item.IsBoss && !mAttachBoss)
                    {
                        SceneBoss boss = (SceneBoss)item;
                        if (boss.Thorns)
                        {
                            BeAttacked(boss);
                            mAttachBoss = true;
                        }
                    }

                    item.BeAttackByPlayer(this);
                    mAttachIds.Add(item.SceneObjKey);
                    // Switches the animation to the throw pose if the character is standing or
                    // already shooting.
                    CheckStand();
                }
            }
        }

        /// <summary>
        /// Hits every enemy not yet hit this tap that lies within mCollisionRange of the segment
        /// from the current position to position.
        /// </summary>
        private void OnAttack(Vector2 position)
        {
            Debug.LogFormat("{0}:OnAttack", GetType().Name);

            foreach (var kv in Singleton<FightManager>.Instance.Enemys)
            {
                var item = kv.Value;

                if (mAttachIds.Contains(item.SceneObjKey))
                {
                    continue;
                }

                var distance = GameMath.GetPointToSegDistance(
                    item.transform.localPosition,
                    transform.localPosition,
                    position);
                
                if (distance > mCollisionRange)
                {
                    continue;
                }

                item.BeAttackByPlayer(this);
                mAttachIds.Add(item.SceneObjKey);
            }
        }


        private void ClearAttachIds()
        {
            mAttachIds.Clear();
        }
        #endregion

        #endregion

        #endregion

        /// <summary>
        /// Loads the configured dart prefab; if it fails to load, nothing happens. The dart starts
        /// at the player and flies Screen.height units along the tap direction. Its duration scales
        /// with the tap distance: with a height of 1920, a tap 960 away gives 0.75 s. A tap exactly
        /// on the player gives zero direction and zero duration.
        /// </summary>
        private void ShootToPoint(Vector2 position)
        {
            Debug.LogFormat("{0}:ShootToPoint", GetType().Name);

            if (!LoadHelper.LoadRes(Global.DartsDirPath, mDartsName, out GameObject dartsPrefab))
            {
                return;
            }

            Singleton<AudioManager>.Instance.PlaySound(ESoundName.ThrowDarts);
            
            GameObject go = Instantiate(dartsPrefab);
            SceneDarts sd = go.GetComponent<SceneDarts>();
            sd.OnInit();
            Singleton<FightManager>.Instance.AddItem(sd);

            go.transform.localPosition = transform.localPosition;
            
            var direction = position - new Vector2(transform.localPosition.x, transform.localPosition.y);
            var endPos = direction.normalized * Screen.height + new Vector2(transform.localPosition.x, transform.localPosition.y);
            go.transform.DOLocalMove(endPos, direction.magnitude / Screen.height * 1.5f, false)
                .OnComplete(() => { OnDartsComplete(sd); });
        }

        /// <summary>
        /// Removes the dart from the fight once its flight ends.
        /// </summary>
        private void OnDartsComplete(SceneDarts sd)
        {
            Singleton<FightManager>.Instance.DestoryItem(sd);
        }

        /// <summary>
        /// Only fires the death event; the death state is not entered here.
        /// </summary>
        private void OnDie()
        {
            Debug.LogFormat("{0}:OnDie",GetType().Name);
            Singleton<EventManager>.Instance.Fire(eEventType.PlayerDead);
        }

        #region role effect
        /// <summary>
        /// Attaches the stored aura effect as a child at the player's origin and starts it. If the
        /// config entry or the resource is missing, no aura is added.
        /// </summary>
        private void InitRoleEffect()
        {
            Debug.LogFormat("{0}:InitRoleEffect",GetType().Name);

            var record = Singleton<StorageManager>.Instance.GetStorageData();
            if (Singleton<ConfigManager>.Instance.GetConfig().o_config_effect_map.TryGetValue(record.CurrentAuraEffect,out var data))
            {
                if(LoadHelper.LoadRes(Global.RoleEffectDirPath, data.resName,out GameObject prefab))
                {
                    GameObject go = Instantiate(prefab);
                    go.transform.SetParent(transform, false);
                    go.transform.localPosition = Vector3.zero;
                    mEffectAura = go.GetComponent<SceneEffect>();
                    mEffectAura.PlayEffect();
                }
            }
        }
        #endregion

        #region animation
        /// <summary>
        /// Compares the current clip on layer 0 by name. If it is the stand or throw animation, the
        /// throw animation is restarted from its first frame.
        /// </summary>
        private void CheckStand()
        {
            if (!mAnimator)
            {
                return;
            }

            var runClips = mAnimator.GetCurrentAnimatorClipInfo(0);

            if (runClips.Length == 0)
            {
                return;
            }

            if (runClips[0].clip.name == mStandAni ||
                runClips[0].clip.name == mShootAni)
            {
                mAnimator.Play(mShootAni, 0, 0);
            }
        }
        #endregion

        public bool IsInStandState()
        {
            return mStateMachine.IsInState(GameUtils.GetEnumString(EHeroState.Stand));
        }

        /// <summary>
        /// Enters Kill, which stops the current slide and plays the kill animation and sounds.
        /// </summary>
        public void PlayKillAnimation()
        {
            Debug.LogFormat("{0}:PlayKillAnimation",GetType().Name);
            mStateMachine.ChangeState(GameUtils.GetEnumString(EHeroState.Kill));
        }

        /// <summary>
        /// Timer callback that ends the post-hit touch lock and resumes enemy and item tweens.
        /// </summary>
        private void OnBeAttackTouchLimit(object[] param)
        {
            Singleton<GameManager>.Instance.OnReleaseTouchLimit();
            Singleton<FightManager>.Instance.AllEnemyTweenResume();
            Singleton<FightManager>.Instance.AllItemTweenResume();
        }

        /// <summary>
        /// Takes a remaining count as param[0] and plays one sound and shake. It then schedules
        /// itself with the count minus one, 400 ms later, until the count reaches zero. For
        /// example, 6 gives plays at 0, 400, 800, 1200, 1600 and 2000 ms.
        /// </summary>
        private void PlayKillSound(params object[] param)
        {
            int n = (int)param[0];

            if(n <= 0)
            {
                return;
            }

            Singleton<AudioManager>.Instance.PlaySound(ESoundName.MonsterBeattack);
            Singleton<GameManager>.Instance.ShakeCamera();
            TimerManager.Once(eTimerName.KillSound, 400, false, PlayKillSound, n - 1);
        }

        #region cast skill
        /// <summary>
        /// Slides to the point a third of the screen height below the centre, with extension set by
        /// extend.
        /// </summary>
        public void GuideMove(bool extend = true)
        {
            Debug.LogFormat("{0}:GuideMove", GetType().Name);
            mNeedExtendDistance = extend;
            Vector2 size = GameMath.GetRealSize();
            mClickPosition = new Vector3(0, -size.y / 3, 0);
            mStateMachine.ChangeState(GameUtils.GetEnumString(EHeroState.Attack));
        }

        /// <summary>
        /// Slides exactly to position, and leaves extension off for later slides.
        /// </summary>
        public void GuideGroupMove(Vector3 position)
        {
            mNeedExtendDistance = false;
            mClickPosition = position;
            mStateMachine.ChangeState(GameUtils.GetEnumString(EHeroState.Attack));
        }

        /// <summary>
        /// Index 0 slides to (-450,0); any other index slides to (450,0).
        /// </summary>
        public void GuideWaveMove(int index)
        {
            mNeedExtendDistance = false;
            if (index == 0)
            {
                mClickPosition = new Vector2(-450f, 0f);
            }
            else
            {
                mClickPosition = new Vector2(450f, 0f);
            }
            mStateMachine.ChangeState(GameUtils.GetEnumString(EHeroState.Attack));
        }
        #endregion

        /// <summary>
        /// Moves to the shooting point in 0.01 s. This tween is not stored in mMoveTweenSeq, so
        /// BeAttacked doesn't pause it and later slides don't kill it.
        /// </summary>
        private void MoveToShootPoint()
        {
            Debug.LogFormat("{0}:MoveToShootPoint", GetType().Name);

            Vector2 size = GameMath.GetRealSize();
            Vector3 ReadyPosition = new Vector3(0, -size.y / 3, 0);

            if (mMoveTweenSeq != null)
            {
                mMoveTweenSeq.Kill(false);
                mMoveTweenSeq = null;
            }

            transform.DOLocalMove(ReadyPosition, 0.01f, false)
               .SetUpdate(UpdateType.Normal, false)
               .SetEase(Ease.Linear);
        }
    }
}
