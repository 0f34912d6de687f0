/*
 * Runs one level from start to settlement. OnGameStart binds the event handlers and builds a
 * LevelInfo from the stored CurrentLevel. InitWaveInfo then takes the boss, summon or normal path.
 * InitWave spawns the current group through a delayed timer, and OnEnemyAllDie advances
 * mGroupIndex and mWaveIndex until the level is won. Death and success end the run through
 * OnGameFail and OnGameSuccess, which clear mInGame, open settlement and request an interstitial
 * ad. mInGame, mGameControl and the two indices are shared by all of these paths, and pause,
 * resume and slow-motion go through TimerManager, DOTween and Time.timeScale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static AutoConfig;
using DG.Tweening;
using ValroVo.SceneObj;
using ValroVo.Timer;
using ValroVo.UI;
using ValroVo.Utils;
using ValroVo.MEvent;
using UnityEngine;
using Random = UnityEngine.Random;
using Spine;

namespace ValroVo
{
	// 游戏管理器
	public class GameManager : Singleton<GameManager>
	{
		// 波次
		private int mWaveIndex = 0;
		// 组  
		private int mGroupIndex = 0;
		
		// 当前波次
		public int CurrentWave => mWaveIndex;
		// 当前组
		public int CurrentGroup => mGroupIndex;
		// 记录关卡
		public int CurrentLevel
		{
			// The level is read from the storage data on every access, not cached here, so any
			// other writer to that data is seen at once.
			get => Singleton<StorageManager>.Instance.GetStorageData().CurrentLevel;
			// After writing, the setter raises DataChange on the storage manager; LastestLevel
			// below follows the same pattern.
			set { Singleton<StorageManager>.Instance.GetStorageData().CurrentLevel = value; Singleton<StorageManager>.Instance.DataChange = true; }
		}
		// 记录最新关卡数
		public int LastestLevel
		{
			get => Singleton<StorageManager>.Instance.GetStorageData().LastestLevel;
			set { Singleton<StorageManager>.Instance.GetStorageData().LastestLevel = value; Singleton<StorageManager>.Instance.DataChange = true; }
		}
		// 是否在游戏中
		private bool mInGame = false;
		// 是否召唤中
		private bool mSummonControl = false;
		// 是否不允许滑动屏幕
		private bool mTouchLimit = false;
		// 是否可以滑动进行下一关 广告结束替换为跳转下一关
		private bool mScrollImmediately = true;
		// 女巫灵魂
		private int mFbSoul = 0;
		// 游戏是否可控制(刚进入游戏或者组完成后不可控制)
		private bool mGameControl = true;
		// 击杀角色的怪物名称
		private string mMonsterName = "";
		
		// 获取关卡
		private LevelInfo mLevelInfo = null;
		// 是否在游戏中
		public bool InGame => mInGame;
		// 是否召唤中
		public bool SummonControl => mSummonControl;
		// 是否不允许滑动屏幕
		public bool TouchLimit => mTouchLimit;
		// 女巫灵魂
		public int FbSoul => mFbSoul;
		// 关卡
		public LevelInfo CurrentLevelInfo => mLevelInfo;
		// 波次
		public WaveInfo CurrentWaveInfo => mLevelInfo.WaveInfos[mWaveIndex];
		
		// 当前Boss
		private SceneEnemy mCurrentBoss = null;
		// Darts时间光效
		private GameObject mEffectDartsTime = null;
		// 暂停的Tween
		private List<Tween> mPauseList = null;
		/// <summary>
		/// Time.timeScale used by both OnGamePauseOnce and OnGamePauseMoveOnce while the slow-down
		/// lasts.
		/// </summary>
		private readonly float GamePauseOnceTimeScale = 0.1f;
		/// <summary>
		/// Milliseconds of slow-down for OnGamePauseOnce; timers count real time, not Time.timeScale,
		/// so it still ends while the game is slowed.
		/// </summary>
		private readonly uint GamePauseOnceTime = 300;
		/// <summary>
		/// Slow-down length for OnGamePauseMoveOnce, in the same unit as GamePauseOnceTime; only
		/// ChangeGamePauseOnceMoveTime changes it.
		/// </summary>
		private uint GamePauseOnceMoveTime = 10;
		
		// 游戏事件
		private EventObject EnemyAllDieEvent;
		/// <summary>
		/// Handles returned by Bind, kept so RemoveEvent can hand the same objects to UnBind;
		/// InitEvent overwrites all of them on each OnGameStart.
		/// </summary>
		private EventObject HitBombEvent;
		private EventObject PlayerBeattackEvent;
		private EventObject PlayerDeadEvent;

		/// <summary>
		/// Entry point for a run: it binds events, sets mInGame, unlocks touch and clears the
		/// killer name, then prepares the level before sending the enter tracking event.
		/// </summary>
		public void OnGameStart()
		{
			Debug.LogFormat("{0}:OnGameStart", GetType().Name);
			// 初始化事件
			InitEvent();
			// 进入游戏状态
			mInGame = true;
			// 取消不可控制
			mTouchLimit = false;
			// 清空击杀角色的怪物名称
			ResetKillPlayerMonsterName();
			
			// 初次创建关卡 第一关
			if (CurrentLevel == 0)
			{
				// Level 0 only builds the LevelInfo and hands over to the guide, so InitData's
				// soul reset and InitWaveInfo are skipped on this path.
				CreateLevelInfo();
				// 第一次进入游戏引导
				Singleton<GuideCtrl>.Instance.GuideLevel();
			}
			else
			{
				// 初始化
				InitData();
			}
			
			// 关卡开始埋点
			Singleton<DataPointCtrl>.Instance.SendLevelEvent(DPLevel.EOPType.enter, 0, false);
		}

		/// <summary>
		/// Wins the level: it clears mInGame, drops any revive, raises LastestLevel, fires GameEnd
		/// with Success, clears effects, then opens the success dialog and the ad.
		/// </summary>
		public void OnGameSuccess()
		{
			Debug.LogFormat("{0}:OnGameSuccess", GetType().Name);
			// Success and fail both clear mInGame, so whichever runs first handles the end and a
			// later call returns here.
			if (!mInGame) return;
			// 关闭游戏
			mInGame = false;
			// 角色不允许复活
			ResetRoleRecoverHp();
			// 记录最新关卡 可跳转关卡数加一
			if (LastestLevel < CurrentLevel)
			{
				// Only raises the record; replaying level 3 with LastestLevel at 5 leaves it at 5.
				LastestLevel = CurrentLevel;
			}
			
			// 处理游戏结束
			Singleton<EventManager>.Instance.Fire(eEventType.GameEnd, EGameResult.Success);
			// 关闭所有特效
			Singleton<EffectManager>.Instance.ClearAll();
			// 胜利结算 弹出结算界面
			Singleton<SettlementCtrl>.Instance.OpenSettlementSucDialog();
			// 广告结算
			Singleton<AdManager>.Instance.ShowInterstitialAd(GameSuccessAdCallback);
			// 成功通关广告请求
			Singleton<DataPointCtrl>.Instance.SendInterstitialAdEvent(DPInterstitialAD.ESceneType.pass, DPInterstitialAD.EOPType.request, "1");
		}

		/// <summary>
		/// Loses the level: GameEnd fires at once, the ad is requested at once, and the fail dialog
		/// waits 1000 ms on a timer.
		/// </summary>
		public void OnGameFail()
		{
			Debug.LogFormat("{0}:OnGameFail", GetType().Name);
			if (!mInGame) return;
			// 关闭游戏
			mInGame = false;
			// 处理游戏结束
			Singleton<EventManager>.Instance.Fire(eEventType.GameEnd, EGameResult.Fail);
			// 弹出失败界面
			Timer.TimerManager.Once(eTimerName.SettlementDialogOpen, 1000, true, a =>
			{
				// The pause runs inside the delayed callback, so timers and tweens keep playing
				// for that second before the dialog appears.
				OnGamePause();
				Singleton<SettlementCtrl>.Instance.OpenSettlementFailDialog();
			});
			// 广告结算
			Singleton<AdManager>.Instance.ShowInterstitialAd(GameFailAdCallback);
			// 结算界面广告请求
			Singleton<DataPointCtrl>.Instance.SendInterstitialAdEvent(DPInterstitialAD.ESceneType.dead, DPInterstitialAD.EOPType.request, "1");
		}

		// 广告关闭事件
		private void GameSuccessAdCallback(AdState state, string[] err)
		{
			// Turns the ad result into a tracking event for the pass scene; Skip and Close both
			// report skip, Error only shows a message, and Show also sets AdShow.
			switch (state)
			{
				case AdState.Skip:
				case AdState.Close:
					Singleton<DataPointCtrl>.Instance.SendInterstitialAdEvent(DPInterstitialAD.ESceneType.pass, DPInterstitialAD.EOPType.skip, "0");
					break;
				case AdState.Error:
					Singleton<SysInfoCtrl>.Instance.AppendMsg("广告准备中，请稍后再试");
					break;
				case AdState.Show:
					// 成功通关广告展示
					Singleton<DataPointCtrl>.Instance.SendInterstitialAdEvent(DPInterstitialAD.ESceneType.pass, DPInterstitialAD.EOPType.show, "0");
					// 标记广告已展示
					Singleton<AdManager>.Instance.AdShow = true;
					break;
				case AdState.Click:
					Singleton<DataPointCtrl>.Instance.SendInterstitialAdEvent(DPInterstitialAD.ESceneType.pass, DPInterstitialAD.EOPType.click, "0");
					break;
			}
		}
		
		// 广告关闭事件
		private void GameFailAdCallback(AdState state, string[] err)
		{
			// Same mapping as GameSuccessAdCallback, but it reports under the dead scene.
			switch (state)
			{
				case AdState.Skip:
				case AdState.Close:
					Singleton<DataPointCtrl>.Instance.SendInterstitialAdEvent(DPInterstitialAD.ESceneType.dead, DPInterstitialAD.EOPType.skip, "0");
					break;
				case AdState.Error:
					Singleton<SysInfoCtrl>.Instance.AppendMsg("广告准备中，请稍后再试");
					break;
				case AdState.Show:
					// 结算界面广告展示
					Singleton<DataPointCtrl>.Instance.SendInterstitialAdEvent(DPInterstitialAD.ESceneType.dead, DPInterstitialAD.EOPType.show, "0");
					// 标记广告已展示
					Singleton<AdManager>.Instance.AdShow = true;
					break;
				case AdState.Click:
					Singleton<DataPointCtrl>.Instance.SendInterstitialAdEvent(DPInterstitialAD.ESceneType.dead, DPInterstitialAD.EOPType.click, "0");
					break;
			}
		}

		/// <summary>
		/// Fires GamePause, optionally pauses TimerManager, and records the tweens that are playing
		/// now so OnGameResume can restart exactly those.
		/// </summary>
		public void OnGamePause(bool timerPause = true)
		{
			Debug.LogFormat("{0}:OnGamePause", GetType().Name);
			// 通知游戏暂停
			Singleton<EventManager>.Instance.Fire(eEventType.GamePause);
			// 暂停计数器
			if (timerPause)
			{
				TimerManager.Pause();
			}
			// 停止Tween
			mPauseList = DOTween.PlayingTweens();
			if(mPauseList != null && mPauseList.Count > 0)
			{
				foreach (Tween tween in mPauseList)
				{
					tween.Pause();
				}
			}
		}

		/// <summary>
		/// Fires GameResume, resumes TimerManager whatever timerPause was at pause time, and
		/// replays the tweens saved by OnGamePause.
		/// </summary>
		public void OnGameResume()
		{
			Debug.LogFormat("{0}:OnGameResume", GetType().Name);
			// 通知游戏继续
			Singleton<EventManager>.Instance.Fire(eEventType.GameResume);
			// 继续计数器
			TimerManager.Resume();
			// 继续Tween
			if (mPauseList != null && mPauseList.Count > 0)
			{
				foreach (Tween tween in mPauseList)
				{
					tween.Play();
				}
			}
		}
		
		// 游戏暂停 放轮胎的时候一闪而逝
		public void OnGamePauseOnce()
		{
			// Slows the game to 0.1 speed, and the real-time timer restores 1 after
			// GamePauseOnceTime, 300 ms.
			Time.timeScale = GamePauseOnceTimeScale;
			TimerManager.Once(eTimerName.GamePauseOnce, GamePauseOnceTime, true, a =>
			{
				Time.timeScale = 1;
			});
		}
		
		// 游戏暂停 设置时间
		public void OnGamePauseMoveOnce()
		{
			Time.timeScale = GamePauseOnceTimeScale;
			// Same slow-down, but it lasts GamePauseOnceMoveTime, 10 ms unless changed, under the
			// same timer name.
			TimerManager.Once(eTimerName.GamePauseOnce, GamePauseOnceMoveTime, true, a =>
			{
				Time.timeScale = 1;
			});
		}

		
		// 游戏震动
		public void ShakeCamera()
		{
			Singleton<WorldManager>.Instance.ShakeWorld();
		}
		
		/// <summary>
		/// Restart path: control is on, revive is dropped and the guide is told, then Gameloop
		/// moves to the playing state.
		/// </summary>
		public void ReplayGame()
		{
			Debug.LogFormat("{0}:ReplayGame", GetType().Name);
			// 重试默认可控制
			mGameControl = true;
			// 角色不允许复活
			ResetRoleRecoverHp();
			// 引导重试
			Singleton<GuideCtrl>.Instance.ReplayGame();
			// 进入状态
			Singleton<Gameloop>.Instance.ToGamePlayingState();
		}
		
		// 是否可以滑动屏幕
		public bool ScrollImmediately => mScrollImmediately;
		// 下一关
		public void EnterNextGame()
		{
			Debug.LogFormat("{0}:EnterNextGame", GetType().Name);
			// Moves the stored level on before the state change, so the next OnGameStart builds
			// the new level.
			CurrentLevel++;
			// Cleared here so the next LevelScrollComplete opens the start dialog; that is its
			// only path to the dialog.
			mScrollImmediately = false;
			Singleton<Gameloop>.Instance.ToMainGameState();
		}
		
		// 关卡滚动完成
		public void LevelScrollComplete()
		{
			Debug.LogFormat("{0}:LevelScrollComplete", GetType().Name);
			// With the flag set, as it is by default and after one handled scroll, this call does
			// nothing.
			if (mScrollImmediately) return;
			mScrollImmediately = true;
			// 打开前置页面
			Singleton<StartCtrl>.Instance.OpenStartDialog();
		}

		// 返回主界面
		public void ReturnMenu()
		{
			// Resets control, revive and summon guidance before Gameloop switches to the main
			// state.
			Debug.LogFormat("{0}:ReturnMenu", GetType().Name);
			// 默认可控制
			mGameControl = true;
			// 角色不允许复活
			ResetRoleRecoverHp();
			// 关闭召唤引导
			ReleaseSummonControl();
			// 进入状态
			Singleton<Gameloop>.Instance.ToMainGameState();
		}
		
		// 绑定事件
		private void InitEvent()
		{
			// 怪物全灭
			EnemyAllDieEvent = Singleton<EventManager>.Instance.Bind(eEventType.EnemyAllDie, OnEnemyAllDie);
			// 炸弹怪碰撞玩家清空屏幕怪物
			HitBombEvent = Singleton<EventManager>.Instance.Bind(eEventType.ClearScreenEnemy, OnClearScreenEnemy);
			// 玩家死亡碰撞免疫
			PlayerBeattackEvent = Singleton<EventManager>.Instance.Bind(eEventType.PlayerBeattack, OnPlayerBeattack);
			// 玩家死亡
			PlayerDeadEvent = Singleton<EventManager>.Instance.Bind(eEventType.PlayerDead, OnPlayerDead);
		}
		
		// 删除事件
		public void RemoveEvent()
		{
			// 怪物全灭
			Singleton<EventManager>.Instance.UnBind(EnemyAllDieEvent);
			// 炸弹怪碰撞玩家清空屏幕怪物
			Singleton<EventManager>.Instance.UnBind(HitBombEvent);
			// 玩家死亡碰撞免疫
			Singleton<EventManager>.Instance.UnBind(PlayerBeattackEvent);
			// 玩家死亡
			Singleton<EventManager>.Instance.UnBind(PlayerDeadEvent);
		}
		
		// 增加女巫灵魂
		public void AddFbSoul(int soul)
		{
			Debug.LogFormat("{0}:AddFbSoul", GetType().Name);
			// Adds to the running total for this level and fires FbSoulCoinChange with the new
			// total, not the amount added.
			mFbSoul += soul;
			Singleton<EventManager>.Instance.Fire(eEventType.FbSoulCoinChange,mFbSoul); 
		}

		// 灵魂已满
		public bool FullSoul()
		{
			// Compares the total with the level's StarSoul and reads mLevelInfo without a null
			// check, so a level must be built first.
			return mFbSoul >= mLevelInfo.StarSoul;
		}
		
		// 增加女巫灵魂(进度条收集完成)
		public void AddFbSoulCoin()
		{
			Debug.LogFormat("{0}:AddFbSoulCoin", GetType().Name);
			// Hands the whole total to MoneyCtrl and then zeroes it; with 0 souls, 0 is passed.
			Singleton<MoneyCtrl>.Instance.AddSoul(mFbSoul, true);
			ClearFbSoulCoin();
		}
		
		// 减少女巫灵魂
		public void ClearFbSoulCoin()
		{
			Debug.LogFormat("{0}:ClearFbSoulCoin", GetType().Name);
			mFbSoul = 0;
		}

		// 初始化关卡数据  
		private void InitData()
		{
			// Order matters: souls are cleared, the level is rebuilt, and only then does
			// InitWaveInfo read the fresh LevelInfo.
			Debug.LogFormat("{0}:InitData", GetType().Name);
			// 清空女巫灵魂
			ClearFbSoulCoin();
			// 创建关卡 Level
			CreateLevelInfo();
			// 初始化关卡信息
			InitWaveInfo();
		}

		// 创建关卡
		private void CreateLevelInfo()
		{
			Debug.LogFormat("{0}:CreateLevelInfo", GetType().Name);
			// The LevelInfo is built once and reused through ChangeLevel on later levels.
			if (mLevelInfo == null)
			{
				mLevelInfo = new LevelInfo(CurrentLevel);
			}
			else
			{
				mLevelInfo.ChangeLevel(CurrentLevel);
			}
			// Both indices restart at the first wave and first group of the new level.
			mWaveIndex = 0;
			mGroupIndex = 0;
		}

		// 创建角色
		public void CreateHero()
		{
			Debug.LogFormat("{0}:CreateHero", GetType().Name);
			// 玩家创建
			Vector2 size = GameMath.GetRealSize();
			// The hero starts at x 0 and a y equal to minus the height from GameMath.GetRealSize.
			Vector3 pos = new Vector3(0, -size.y, 0);
			// 玩家id
			int roleId = Singleton<FightManager>.Instance.GetCurrentRoleId();
			Singleton<FightManager>.Instance.CreateHero(roleId, pos);
			// GuideMove is called with true on every new hero.
			Singleton<FightManager>.Instance.CurrentHero.GuideMove(true);
		}
		
		// 初始化关卡数据
		private void InitWaveInfo()
		{
			Debug.LogFormat("{0}:InitWaveInfo", GetType().Name);
			// Does nothing outside a run, so it must follow OnGameStart or OnRoleRevive, which set
			// mInGame.
			if (!mInGame) return;

			// Boss战创建角色在 Boss创建后
			if (mLevelInfo.IsBoss)
			{
				// 玩家页面初始化
				Singleton<FightManager>.Instance.CreateDoor();
				var door = Singleton<FightManager>.Instance.Door;
				// The boss chain is: door opens, DoorOpenComplete calls CreateBoss, the boss's
				// Appear calls DoorClose, and DoorCloseComplete sends the boss to attack and
				// removes the door. If no door exists, this chain does not start.
				if (door)
				{
					door.GetComponent<SceneDoor>().PlayAnimationKaimen(DoorOpenComplete);
				}
				// On a boss level the hero is created right away, while the door animation is
				// still running.
				CreateHero();
			}
			// 召唤战角色在召唤师出现后
			// 召唤战播放完动画后再创建 角色 和 召唤师
			else if (mLevelInfo.IsSummon)
			{
				// Summon levels create the hero 2500 ms later; the summoner comes from
				// OnGameControlSummon.
				Timer.TimerManager.Once(eTimerName.SummonCreateHero, 2500, true, a =>
				{
					// 玩家页面初始化
					CreateHero();
				});
			}
			// 普通关
			else
			{
				// Normal levels lock control here; SpineCompleteCallback unlocks it, spawns the
				// first group and creates the hero.
				mGameControl = false;
			}
		}

		// 召唤战创建召唤师
		private void CreateSummonMonster()
		{
			Debug.LogFormat("{0}:CreateSummonMonster", GetType().Name);
			// 玩家页面初始化
			SceneSummon summon = (SceneSummon) Singleton<FightManager>.Instance.CreateSummon();
			// The summoner is placed at local (0, 680, 0) before OnInitWaveInfo sets it up.
			summon.transform.localPosition = new Vector3(0, 680, 0);
			summon.OnInitWaveInfo();
		}
		
		// 召唤引导
		public void OnSummonControl()
		{
			Debug.LogFormat("{0}:OnSummonControl", GetType().Name);
			mSummonControl = true;
		}
		// 关闭召唤引导
		public void ReleaseSummonControl()
		{
			Debug.LogFormat("{0}:ReleaseSummonControl", GetType().Name);
			mSummonControl = false;
		}
		// 关卡内不允许滑动
		public void OnTouchLimit()
		{
			Debug.LogFormat("{0}:OnTouchLimit", GetType().Name);
			mTouchLimit = true;
		}
		// 关卡内可滑动
		public void OnReleaseTouchLimit()
		{
			Debug.LogFormat("{0}:OnReleaseTouchLimit", GetType().Name);
			mTouchLimit = false;
		}
		
		// 生成波次的第一个组
		public void InitWave()
		{
			Debug.LogFormat("{0}:InitWave", GetType().Name);
			// Each guard logs and returns without spawning, leaving the indices as they are.
			if (!mInGame) return;
			if (mLevelInfo == null)
			{
				Debug.LogErrorFormat("{0}:InitWave LevelInfo is Null!", GetType().Name);
				return;
			}
			if (mWaveIndex < 0 || mWaveIndex >= mLevelInfo.WaveInfos.Length)
			{
				Debug.LogErrorFormat("{0}:InitWave WaveIndex out of range!", GetType().Name);
				return;
			}
			
			WaveInfo waveInfo = mLevelInfo.WaveInfos[mWaveIndex];
			// 波次内怪非弓箭，则切换角色攻击模式
			ScenePlayer hero = Singleton<FightManager>.Instance.CurrentHero;
			if (hero)
			{
				// Darts waves set the attack mode to false and other waves set it to true.
				hero.SetAttackMode(!waveInfo.Darts);
				if (waveInfo.Darts)
				{
					// 弓箭波一定不是第一波，不需要处理addAppearComplete和第一波中途怪
					if (!mEffectDartsTime)
					{
						// The DartsTime effect is created only once; the first darts wave spawns
						// its group when the effect's appear finishes.
						mEffectDartsTime = Singleton<EffectManager>.Instance.PlayEffect(EEffectName.DartsTime);
						DartsTime dartsTime = mEffectDartsTime.GetComponent<DartsTime>();
						dartsTime.Play();
						dartsTime.AddAppearComplete(() =>
						{
							// 创建组
							CreateEnemy(waveInfo);
						});
					}
					else
					{
						// 创建组
						CreateEnemy(waveInfo);
					}
				}
				else
				{
					// 切换回弹反模式,如果有弓箭波特效直接销毁
					if (mEffectDartsTime)
					{
						// Leaving a darts wave destroys the effect, so the next darts wave plays
						// it again.
						Singleton<EffectManager>.Instance.DestoryEffect(mEffectDartsTime);
						mEffectDartsTime = null;
					}
					// 创建组
					CreateEnemy(waveInfo);
				}
			}
			else
			{
				// 创建组
				CreateEnemy(waveInfo);
			}
		}

		// 生成组
		private void CreateEnemy(WaveInfo waveInfo)
		{
			Debug.LogFormat("{0}:CreateEnemy", GetType().Name);
			// Group index range check; an empty Groups array always fails it.
			if (mGroupIndex < 0 || mGroupIndex >= waveInfo.Groups.Length)
			{
				Debug.LogErrorFormat("{0}:CreateEnemy GroupIndex out of range!", GetType().Name);
				return;
			}
			GroupInfo groupInfo = waveInfo.Groups[mGroupIndex];
			// After the group's delay, each monster in the group is spawned at its own _x, _y.
			Timer.TimerManager.Once(eTimerName.CreateEnemy, groupInfo.delay, false, a =>
			{
				// 组内怪物 - 组内怪物类型相同则BOSS镜头展示，只有一个怪物
				foreach (oMonsterInfo monsterInfo in groupInfo.MonsterInfos)
				{
					// 创建怪物 - 实现父子后通过waveInfo Darts 判断创建怪物还是弓箭
					int id = monsterInfo._id;
					Vector2 pos = new Vector2(monsterInfo._x, monsterInfo._y);
					// The lambda reads the field mGroupIndex when the timer fires, not when it was
					// scheduled, so a change during the delay changes the value passed.
					Singleton<FightManager>.Instance.CreateEnemyHelper(mGroupIndex, id, pos);
				}
			});
		}
		
		// Boss生成
		private void CreateBoss()
		{
			Debug.LogFormat("{0}:CreateBoss", GetType().Name);
			if (mLevelInfo == null)
			{
				Debug.LogErrorFormat("{0}:CreateBoss LevelInfo is Null!", GetType().Name);
				return;
			}
			if (mWaveIndex < 0 || mWaveIndex >= mLevelInfo.WaveInfos.Length)
			{
				Debug.LogErrorFormat("{0}:CreateBoss WaveIndex out of range!", GetType().Name);
				return;
			}
			WaveInfo waveInfo = mLevelInfo.WaveInfos[mWaveIndex];
			if (mGroupIndex < 0 || mGroupIndex >= waveInfo.Groups.Length)
			{
				Debug.LogErrorFormat("{0}:InitGroupInfo GroupIndex out of range!", GetType().Name);
				return;
			}
			GroupInfo groupInfo = waveInfo.Groups[mGroupIndex];
			// Same delayed spawn as CreateEnemy, but each monster goes through CreateEnemy and
			// must be a SceneBoss.
			Timer.TimerManager.Once(eTimerName.CreateEnemy, groupInfo.delay, false, a =>
			{
				// 组内怪物 - 组内怪物类型相同则BOSS镜头展示，只有一个怪物
				foreach (oMonsterInfo monsterInfo in groupInfo.MonsterInfos)
				{
					// 创建怪物 - 实现父子后通过waveInfo Darts 判断创建怪物还是弓箭
					int id = monsterInfo._id;
					Vector2 pos = new Vector2(monsterInfo._x, monsterInfo._y);
					// Each monster overwrites mCurrentBoss, so with several monsters in the group
					// the last one is kept.
					mCurrentBoss = Singleton<FightManager>.Instance.CreateEnemy(id, pos);
					((SceneBoss)mCurrentBoss).Appear(DoorClose);
				}
			});
		}

		private void DoorClose()
		{
			Debug.LogFormat("{0}:DoorClose", GetType().Name);
			var door = Singleton<FightManager>.Instance.Door;
			if (door)
			{
				door.GetComponent<SceneDoor>().PlayAnimationGuanmen(DoorCloseComplete);
			}
		}

		private void DoorOpenComplete(TrackEntry trackEntry)
		{
			Debug.LogFormat("{0}:DoorOpenComplete", GetType().Name);
			var door = Singleton<FightManager>.Instance.Door;
			// Puts the door into its idle animation before the boss spawn starts.
			door.GetComponent<SceneDoor>().PlayAnimationIdle();
			CreateBoss();
		}

		private void DoorCloseComplete(TrackEntry trackEntry)
		{
			Debug.LogFormat("{0}:DoorCloseComplete", GetType().Name);
			// Returns if no boss exists yet or it has been destroyed, using Unity's object truth
			// test.
			if (!mCurrentBoss) return;
			((SceneBoss)mCurrentBoss).MoveToAttackPosition();
			Singleton<FightManager>.Instance.DestoryDoor();
		}
		
		// 怪物全灭
		private void OnEnemyAllDie(params object[] args)
		{
			// Fired by EnemyAllDie. Level 0 fires GameEnd with Success directly, summon levels
			// ignore the event, and other levels advance the group and wave.
			Debug.LogFormat("{0}:OnEnemyAllDie", GetType().Name);
			if (CurrentLevel == 0)
			{
				// 关卡0 教学关 直接认为游戏完成
				Singleton<EventManager>.Instance.Fire(eEventType.GameEnd, EGameResult.Success);
			} 
			// 召唤关卡不需要怪物死亡事件
			else if(mLevelInfo.IsSummon)
			{
				return;
			}
			else
			{
				// 波次->组->怪物->刷新
				mGroupIndex += 1;
				Debug.LogFormat("{0}:OnEnemyAllDie GroupIndex:{1}", GetType().Name, mGroupIndex);
				// Example: with 3 groups, index 2 becomes 3, so the group resets to 0 and the wave
				// moves on; with 2 waves, wave index 2 wins the level.
				if (mGroupIndex >= mLevelInfo.WaveInfos[mWaveIndex].Groups.Length)
				{
					// 循环
					mGroupIndex = 0;
					mWaveIndex += 1;
					Debug.LogFormat("{0}:OnEnemyAllDie WaveIndex:{1}", GetType().Name, mWaveIndex);
					if (mWaveIndex >= mLevelInfo.WaveInfos.Length)
					{
						// 波次全部击败则过本关
						OnGameSuccess();
					}
					else
					{
						// 可滑动切换波次 整个主界面设置为不可滑动，根据切换关卡进行滑动处理
						mGameControl = false;
						// Control stays locked until the wave-change animation ends in
						// SpineCompleteCallback.
						Singleton<EventManager>.Instance.Fire(eEventType.WaveChange); // 提示滑动换页
					}
				}
				else
				{
					// 不是最后一组
					InitWave();
				}
			}
		}
		
		// 清场怪物
		private void OnClearScreenEnemy(params object[] args)
		{
			Debug.LogFormat("{0}:OnClearScreenEnemy", GetType().Name);
			// Iterates a snapshot array, so the loop is not affected if OnDie changes Enemys.
			SceneEnemy[] enemys = Singleton<FightManager>.Instance.Enemys.Values.ToArray();
			foreach (SceneEnemy enemy in enemys)
			{
				// Only non-boss enemies inside the screen are killed.
				if (!enemy.IsBoss && GameMath.InScreen(enemy.transform.localPosition))
				{
					enemy.OnDie(true, false);
				}
			}
		}
		
		// 玩家碰撞免疫
		private void OnPlayerBeattack(params object[] args)
		{
			Debug.LogFormat("{0}:OnPlayerBeattack", GetType().Name);
			GameObject effect = Singleton<EffectManager>.Instance.PlayEffect(EEffectName.PlayerBeattack);
			// The hit effect is removed after 2000 ms on a real-time timer.
			Timer.TimerManager.Once(eTimerName.PlayerBeattackOver, 2000, true, a =>
			{
				Singleton<EffectManager>.Instance.DestoryEffect(effect);
			});
		}
		// 玩家死亡
		private void OnPlayerDead(params object[] args)
		{
			Debug.LogFormat("{0}:OnPlayerDead", GetType().Name);
			OnGameFail();
		}
		
		// 减少伤害
		private bool mShieldValue = false;
		/// <summary>
		/// Plain flag; only AddShield sets it and only ClearShield clears it.
		/// </summary>
		public bool ShieldValue => mShieldValue;

		public void AddShield()
		{
			mShieldValue = true;
		}

		public void ClearShield()
		{
			mShieldValue = false;
		}

		// 玩家复活（广告银烛烛芯、体力）
		private bool mRoleRecoverHp = false;
		/// <summary>
		/// Set only by ReviveRole and cleared by ResetRoleRecoverHp on success, replay and return
		/// to menu.
		/// </summary>
		public bool RoleRecoverHp => mRoleRecoverHp;
		
		/// <summary>
		/// Marks the revive, clears the killer's name and restores the run state through
		/// OnRoleRevive.
		/// </summary>
		public void ReviveRole()
		{
			Debug.LogFormat("{0}:ReviveRole", GetType().Name);
			// 立马复活
			mRoleRecoverHp = true;
			ResetKillPlayerMonsterName();
			OnRoleRevive();
		}
		
		// 进入游戏或者广告复活失败值恢复为false
		public void ResetRoleRecoverHp()
		{
			Debug.LogFormat("{0}:ResetRoleRecoverHp", GetType().Name);
			mRoleRecoverHp = false;
		}
		
		// 重置状态
		public void OnRoleRevive()
		{
			// Re-enters a run that OnGameFail ended: mInGame is set again, touch is unlocked and
			// the hero's HP is restored.
			Debug.LogFormat("{0}:OnRoleRevive", GetType().Name);
			// 进入游戏状态
			mInGame = true;
			// The fatal hit left the touch lock on and the hero at 0 hit points.
			OnReleaseTouchLimit();
			ScenePlayer hero = Singleton<FightManager>.Instance.CurrentHero;
			if (hero)
			{
				hero.RecoverHp();
			}
			// Boss levels resume without any wave logic.
			if (!mLevelInfo.IsBoss)
			{
				// 如果怪物全死亡这触发波次判断
				if (Singleton<FightManager>.Instance.IsAllEnemyClear())
				{
					// 存在是否可以滑动的提示特效
					bool waveChangeShown = false;
					if (Singleton<UIManager>.Instance.GetLayer(EUIName.BattleView, out BattleView battleView))
					{
						// BattleView reports whether the wave-change hint is showing; if it is,
						// the normal swipe flow carries on.
						waveChangeShown = battleView.ReviveRole();
					}
					if (!waveChangeShown)
					{
						// With no hint showing, the current group is spawned again from the
						// current indices.
						InitWave(); 
					}
				}
				else
				{
					// 怪物子弹继续
					Singleton<FightManager>.Instance.AllEnemyTweenResume();
				}
			}
		}

		// 默认可控制，组结束时设置为false
		public bool GameControl => mGameControl; 
		
		// 开启可点击状态
		public void OnGameControl()
		{
			Debug.LogFormat("{0}:OnGameControl", GetType().Name);
			mGameControl = true;
		}
		
		// 组完成后可以滑动画关卡，动画完成后开启点击状态
		public void SpineCompleteCallback()
		{
			// Runs when the wave-change animation finishes: control is unlocked, the next group is
			// spawned, then the hero is created.
			Debug.LogFormat("{0}:SpineCompleteCallback", GetType().Name);
			OnGameControl();
			// 播放完成滑动画关卡动画, 此时恢复点击，生成下一个关卡怪物
			InitWave();
			CreateHero();
		}
		
		// 召唤战生成角色
		public void OnGameControlSummon()
		{
			// Unlocks control and creates the summoner, which sets up its own waves and monsters.
			Debug.LogFormat("{0}:OnGameControlSummon", GetType().Name);
			mGameControl = true;
			// 创建召唤师且设置波次和怪物
			CreateSummonMonster();
		}
		
		// 怪物名称
		public string MonsterName => mMonsterName;
		
		// 记录击杀角色的怪物名称
		public void RecordKillPlayerMonsterName(string name)
		{
			Debug.LogFormat("{0}:RecordKillPlayerMonsterName {1}", GetType().Name, name);
			// Stores the name for later reads through MonsterName; OnGameStart and ReviveRole
			// clear it.
			mMonsterName = name;
		}
		
		// 重置击杀角色的怪物名称
		public void ResetKillPlayerMonsterName()
		{
			mMonsterName = "";
		}

		// 游戏暂停设置时间
		public void ChangeGamePauseOnceMoveTime(uint time)
		{
			// A value of 0 is ignored, so the previous slow-down length is kept.
			if (time > 0)
			{
				GamePauseOnceMoveTime = time;
			}
		}
	}
}
