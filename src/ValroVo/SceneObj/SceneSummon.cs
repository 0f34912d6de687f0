/*
 * A summoning enemy that runs a level's waves. OnInitWaveInfo binds the kill, pause and resume
 * events and starts a summon animation; after 3000 ms the monsters of the current group spawn and
 * a 5000 ms progress phase begins. mWaveIndex and mGroupIndex are shared by spawning and by the
 * EnemyAllDie handler, which advances through the groups and then the waves. After the last wave,
 * the kill sequence runs and reports success 2000 ms later. Pause and resume keep the progress
 * phase's remaining time, and OnRelease undoes the bindings, timers and effect.
 */
using ValroVo.Audio;
using ValroVo.MEvent;
using ValroVo.Timer;
using ValroVo.Utils;
using UnityEngine;

namespace ValroVo.SceneObj
{
    public class SceneSummon : SceneEnemy
    {
        /// <summary>
        /// Stopped by PlayKillAnimation once every wave is cleared.
        /// </summary>
        [SerializeField] private SceneEffect effectShield;

        /// <summary>
        /// Indexes into CurrentLevelInfo.WaveInfos and that wave's Groups. Both start at 0, so the
        /// first spawn uses wave 0, group 0.
        /// </summary>
        private int mWaveIndex;
        private int mGroupIndex;
        private readonly uint SummonCircleDuration = 3000;
        private readonly uint SummonProgressDuration = 5000;
        /// <summary>
        /// Start time of the current progress phase, read by OnGamePause to work out the time left.
        /// </summary>
        private long mSummonProgressTime;
        /// <summary>
        /// Progress effect instance; set back to null when the phase ends normally.
        /// </summary>
        private GameObject mCurrentEffect;
        private EventObject EnemyAllDieEvent;
        private EventObject GamePauseEvent;
        private EventObject GameResumeEvent;
        /// <summary>
        /// Milliseconds of progress left at the last pause. Positive only if the phase was still
        /// running.
        /// </summary>
        private long mSummonProgressSurplus;
        /// <summary>
        /// 初始化波数信息
        /// </summary>
        public void OnInitWaveInfo()
        {
            // The returned handles are kept so OnRelease can unbind exactly these bindings.
            EnemyAllDieEvent = EventManager.Instance.Bind(eEventType.EnemyAllDie, OnEnemyAllDie);
            GamePauseEvent = EventManager.Instance.Bind(eEventType.GamePause, OnGamePause);
            GameResumeEvent = EventManager.Instance.Bind(eEventType.GameResume, OnGameResume);
            PlayAnimationSummon();
        }

        protected override void OnRelease()
        {
            base.OnRelease();
            EventManager.Instance.UnBind(EnemyAllDieEvent);
            EventManager.Instance.UnBind(GamePauseEvent);
            EventManager.Instance.UnBind(GameResumeEvent);
            // Both timers are cleared so that neither callback runs on a released object.
            TimerManager.Clear(eTimerName.MonsterSummonCircle, MonsterSummonCircleShow);
            TimerManager.Clear(eTimerName.MonsterSummonProgress, SummonProgressOver);
            if(mCurrentEffect)
            {
                EffectManager.Instance.DestoryEffect(mCurrentEffect);
            }
        }

        public void PlayAnimationSummon()
        {
            mAnimator.Play("attack");
            AudioManager.Instance.PlaySound(ESoundName.SummonCircle, false);
            EffectManager.Instance.PlayEffect(EEffectName.SummonCircle);
            // When this fires, MonsterSummonCircleShow spawns the current group.
            TimerManager.Once(eTimerName.MonsterSummonCircle, SummonCircleDuration, true, MonsterSummonCircleShow);
        }

        public void MonsterSummonCircleShow(params object[] param)
        {
            CreateSummonEnemy();
            mSummonProgressTime = TimeUtils.Now;
            mCurrentEffect = EffectManager.Instance.PlayEffect(EEffectName.SummonProgress);
            TimerManager.Once(eTimerName.MonsterSummonProgress, SummonProgressDuration, true, SummonProgressOver);
        }

        private void SummonProgressOver(params object[] param)
        {
            EffectManager.Instance.DestoryEffect(mCurrentEffect);
            mCurrentEffect = null;
            // Reverses the OnSummonControl and OnReleaseTouchLimit calls made in
            // CreateSummonEnemy.
            GameManager.Instance.ReleaseSummonControl();
            GameManager.Instance.OnTouchLimit();
        }

        public void CreateSummonEnemy()
        {
            WaveInfo lWaveInfo = GameManager.Instance.CurrentLevelInfo.WaveInfos[mWaveIndex];
            // The group index is checked before summon control is taken, so a bad index leaves the
            // control and touch state unchanged.
            if (mGroupIndex < 0 || mGroupIndex >= lWaveInfo.Groups.Length)
            {
                Debug.LogErrorFormat("{0}:InitGroupInfo GroupIndex out of range!", GetType().Name);
                return;
            }

            GroupInfo lGroupInfo = lWaveInfo.Groups[mGroupIndex];
            GameManager.Instance.OnSummonControl();
            GameManager.Instance.OnReleaseTouchLimit();
            // Each monster is spawned at its configured (_x, _y), tagged with the current group
            // index.
            foreach (AutoConfig.oMonsterInfo lMonsterInfo in lGroupInfo.MonsterInfos)
            {
                int lMonsterInfoId = lMonsterInfo._id;
                Vector2 lPosition = new Vector2(lMonsterInfo._x, lMonsterInfo._y);
                FightManager.Instance.CreateEnemyHelper(mGroupIndex, lMonsterInfoId, lPosition);
            }
        }

        #region 事件

        private void OnEnemyAllDie(params object[] args)
        {
            // The running progress timer is stopped first, so it cannot end the phase that starts
            // below.
            TimerManager.Clear(eTimerName.MonsterSummonProgress, SummonProgressOver);
            if (!GameManager.Instance.InGame) {
                return;
            }
            // Example: if wave 0 has 2 groups, clearing group 1 makes mGroupIndex 2, which moves
            // to wave 1, group 0. With only one wave, mWaveIndex becomes 1 and the kill sequence
            // runs instead.
            mGroupIndex++;
            WaveInfo[] lWaveInfos = GameManager.Instance.CurrentLevelInfo.WaveInfos;
            if (mGroupIndex >= lWaveInfos[mWaveIndex].Groups.Length)
            {
                mWaveIndex++;
                mGroupIndex = 0;
                if (mWaveIndex >= lWaveInfos.Length)
                {
                    GameManager.Instance.ReleaseSummonControl();
                    GameManager.Instance.OnTouchLimit();
                    PlayKillAnimation();
                    return;
                }
            }

            // The previous progress effect is destroyed before a new one is played.
            EffectManager.Instance.DestoryEffect(mCurrentEffect);
            CreateSummonEnemy();
            mSummonProgressTime = TimeUtils.Now;
            mCurrentEffect = EffectManager.Instance.PlayEffect(EEffectName.SummonProgress);
            TimerManager.Once(eTimerName.MonsterSummonProgress, SummonProgressDuration, true, SummonProgressOver);
        }

        private void OnGamePause(params object[] args)
        {
            // Example: a phase that starts at 10000 and is paused at 12000 gives 10000 + 5000 -
            // 12000 = 3000 ms left. At zero or below, the timer is left alone.
            mSummonProgressSurplus = mSummonProgressTime + SummonProgressDuration - TimeUtils.Now;
            if (mSummonProgressSurplus > 0)
            {
                TimerManager.Clear(eTimerName.MonsterSummonProgress, SummonProgressOver);    
            }
           
            if (mCurrentEffect)
            {
                mCurrentEffect.GetComponent<SceneSummonProgress>().OnPause();
            }
        }

        private void OnGameResume(params object[] args)
        {
            if (mSummonProgressSurplus > 0)
            {
                // Restarts the summon timer with only the time that was left at pause, and moves the
                // start time on by the paused span, so a pause never lengthens or shortens the
                // 5000 ms phase.
                mSummonProgressTime = TimeUtils.Now + mSummonProgressSurplus - SummonProgressDuration;
                // The uint cast only runs when the surplus is positive.
                TimerManager.Once(eTimerName.MonsterSummonProgress, (uint)(mSummonProgressSurplus), true, SummonProgressOver);
            }
            
            if (mCurrentEffect)
            {
                mCurrentEffect.GetComponent<SceneSummonProgress>().OnResume();
            }
        }
        #endregion

        private void PlayKillAnimation()
        {
            if (effectShield)
            {
                effectShield.StopEffect();
            }

            if (effectDeadMonster)
            {
                effectDeadMonster.PlayEffect();
            }
            // Called with this enemy's local position.
            FightManager.Instance.PlayerKillMonster(transform.localPosition);

            // Success is reported 2000 ms after the kill effects start.
            TimerManager.Once(eTimerName.PlayKillAni, 2000, true, (param) =>
            {
                GameManager.Instance.OnGameSuccess();
            });
        }

    }
}
