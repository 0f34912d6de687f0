/*
 * Runs the tutorial level and the level-select guide. In the level, the door opens, a guide boss
 * and a Level1 dialog appear and the game pauses. Closing that dialog calls DoorClose, which
 * resumes play, removes the boss after its jump and, once the door shuts, starts waves of one, two
 * and five enemies. Each enemy's scene key maps in mEnemyDeadCallbacks to the next stage, and
 * OnEnemyDead removes and runs it, so a stage only proceeds when the map is empty, ending in
 * success and settlement. On level select, a boss falls in and a dialog follows that resumes and
 * scrolls to level one.
 */
using System.Collections.Generic;
using UnityEngine;
using ValroVo;
using ValroVo.SceneObj;
using ValroVo.UI;
using ValroVo.Timer;
using ValroVo.Utils;
using Spine.Unity;
using Spine;
using DG.Tweening;

public class GuideCtrl : Singleton<GuideCtrl>
{
    private EGuideType mGuideType = EGuideType.Invalid;
    private GuideDialog mGuideDialog = null;
    private SceneDonkeySkeleton mBossDonkey = null;
    private readonly int GuideBossId = 2001;
    private readonly int GuideEnemyId = 1010;
    private delegate void EnemyDeadCallback();
    /// <summary>
    /// Pending callbacks keyed by enemy scene key; an entry is removed the moment it fires, so its
    /// count is the number of guide enemies still alive.
    /// </summary>
    private readonly Dictionary<int, EnemyDeadCallback> mEnemyDeadCallbacks = new Dictionary<int, EnemyDeadCallback>();

    public EGuideType GuideType { get { return mGuideType; } }

    /// <summary>
    /// Stored in the saved data; setting it also flags the storage data as changed.
    /// </summary>
    public bool GuideComplete
    {
        get
        {
            return Singleton<StorageManager>.Instance.GetStorageData().GuideComplete;
        }
        set
        {
            StorageManager _manager = Singleton<StorageManager>.Instance;
            _manager.GetStorageData().GuideComplete = value;
            _manager.DataChange = true;
        }
    }

    /// <summary>
    /// True whenever the current level is 0, regardless of GuideComplete.
    /// </summary>
    public bool InGuide { get { return Singleton<GameManager>.Instance.CurrentLevel == 0; } }

    public void OpenGuideDialog(EGuideType guideType)
    {
        mGuideType = guideType;
        mGuideDialog = UIManager.Instance.ShowLayer<GuideDialog>(EUIName.GuideDialog);
    }

    public void CloseGuideDialog()
    {
        if(mGuideDialog)
        {
            mGuideDialog.Close();
        }
    }

    /// <summary>
    /// Drops callbacks left from an earlier run, so old enemy keys no longer advance waves.
    /// </summary>
    public void ReplayGame()
    {
        mEnemyDeadCallbacks.Clear();
    }

    public void GuideLevel()
    {
        Singleton<FightManager>.Instance.CreateDoor();
        Transform _door = Singleton<FightManager>.Instance.Door;
        if (_door)
        {
            _door.GetComponent<SceneDoor>().PlayAnimationKaimen(DoorOpenComplete);
        }
    }

    private void DoorOpenComplete(TrackEntry trackEntry)
    {
        mBossDonkey = (SceneDonkeySkeleton)Singleton<FightManager>.Instance.CreateGuideBoss(GuideBossId, Vector2.zero, null);
        OpenGuideDialog(EGuideType.Level1);
        Singleton<GameManager>.Instance.OnGamePause(false);
    }

    public void DoorClose()
    {
        Singleton<GameManager>.Instance.OnGameResume();
        if (mBossDonkey)
        {
            mBossDonkey.GuideJump();
            // The boss object is destroyed when the one-shot timer fires after its jump, and the
            // reference is cleared so later checks see no boss.
            TimerManager.Once(eTimerName.GuideBossDonkeyJump, 1000, true, (args) => { 
                Object.Destroy(mBossDonkey.gameObject);
                mBossDonkey = null;
            });
        }

        Transform _door = Singleton<FightManager>.Instance.Door;
        if(_door)
        {
            // The door is destroyed and the first wave starts only after the closing animation
            // completes.
            _door.GetComponent<SceneDoor>().PlayAnimationGuanmen((trackEntry) => {
                Singleton<FightManager>.Instance.DestoryDoor();
                GuideEnemyAppear();
            });
        }
    }

    public void OnEnemyDead(int key)
    {
        if(mEnemyDeadCallbacks.TryGetValue(key, out EnemyDeadCallback callback))
        {
            // Removing before invoking is needed: the wave callbacks check the count, and the
            // dying enemy must no longer be counted.
            mEnemyDeadCallbacks.Remove(key);
            if (callback != null)
            {
                callback();
            }
        }
    }

    private void GuideEnemyAppear()
    {
        SceneEnemy _enemy = Singleton<FightManager>.Instance.CreateGuideEnemy(0, GuideEnemyId, Vector2.zero);
        // Dictionary.Add throws on a key already present, so each guide enemy's scene key must be
        // unique until ReplayGame clears the map.
        mEnemyDeadCallbacks.Add(_enemy.SceneObjKey, SecondWaveAppear);
        if (_enemy)
        {
            _enemy.GuidePlayAnimationRun();
        }

        if(UIManager.Instance.GetLayer(EUIName.BattleView, out BattleView _view))
        {
            _view.AddFirstGroupFinger();
        }

        // The hero is created one full real-screen height below the centre, at (0, -height).
        Vector2 _size = GameMath.GetRealSize();
        Vector3 _position = new Vector3(0, -_size.y, 0);
        int _roleId = Singleton<FightManager>.Instance.GetCurrentRoleId();
        Singleton<FightManager>.Instance.CreateHero(_roleId, _position);
        ScenePlayer _player = Singleton<FightManager>.Instance.CurrentHero;
        if (_player)
        {
            _player.GuideMove(false);
        }
    }

    /// <summary>
    /// 重置玩家位置
    /// </summary>
    private void ResetPlayerPosition()
    {
        ScenePlayer _player = Singleton<FightManager>.Instance.CurrentHero;
        if (_player)
        {
            _player.GuideMove(false);
        }
    }

    private void SecondWaveAppear()
    {
        ResetPlayerPosition();
        Singleton<DataPointCtrl>.Instance.SendGuideEvent("第一步");
        // Both enemies start at y 400 and slide straight down to y 0 over one second; only the
        // first tween's completion adds the second finger group.
        Vector2[] positions = { new Vector2(-300, 400), new Vector2(300, 400) };
        for(int i = 0; i < positions.Length; i++)
        {
            Vector2 _position = positions[i];
            SceneEnemy _enemy = Singleton<FightManager>.Instance.CreateGuideEnemy(1, GuideEnemyId, _position);
            _enemy.GuidePlayAnimationRun();
            // Both enemies map to ThirdWaveAppear, which waits until both have died.
            mEnemyDeadCallbacks.Add(_enemy.SceneObjKey, ThirdWaveAppear);
            Tweener _tweener = _enemy.transform.DOLocalMove(new Vector2(_position.x, 0), 1f, false);
            _tweener.SetEase(Ease.Linear);
            if (i == 0)
            {
                _tweener.onComplete = AppearSecondGroupFinger;
            }
        }
    }

    private void AppearSecondGroupFinger()
    {
        if(UIManager.Instance.GetLayer(EUIName.BattleView, out BattleView _view))
        {
            _view.AddSecondGroupFinger();
        }
    }

    private void ThirdWaveAppear()
    {
        // Returns while other enemies of this wave live: after the first of two dies the count is
        // 1, so only the second death continues.
        if(mEnemyDeadCallbacks.Count > 0)
        {
            return;
        }
        ResetPlayerPosition();
        Singleton<DataPointCtrl>.Instance.SendGuideEvent("第二步");
        // Five enemies 140 apart across y 600, each sliding down to y 0.
        Vector2[] positions = { new Vector2(-280, 600), new Vector2(-140, 600), new Vector2(0, 600), new Vector2(140, 600), new Vector2(280, 600) };
        for (int i = 0; i < positions.Length; i++)
        {
            Vector2 _position = positions[i];
            SceneEnemy _enemy = Singleton<FightManager>.Instance.CreateGuideEnemy(2, GuideEnemyId, _position);
            _enemy.GuidePlayAnimationRun();
            mEnemyDeadCallbacks.Add(_enemy.SceneObjKey, AllClear);
            Tweener _tweener = _enemy.transform.DOLocalMove(new Vector2(_position.x, 0), 1f, false);
            _tweener.SetEase(Ease.Linear);
            if (i == 0)
            {
                _tweener.onComplete = AppearFinger;
            }
        }
    }

    private void AppearFinger()
    {
        if (UIManager.Instance.GetLayer(EUIName.BattleView, out BattleView _view))
        {
            _view.AddGuideFinger(0);
        }

    }

    private void AllClear()
    {
        // Same guard as ThirdWaveAppear: only the last of the five deaths reaches success and
        // settlement.
        if(mEnemyDeadCallbacks.Count > 0)
        {
            return;
        }

        Singleton<GameManager>.Instance.OnGameSuccess();
        Singleton<SettlementCtrl>.Instance.OpenSettlementSucDialog();
        Singleton<DataPointCtrl>.Instance.SendGuideEvent("第三步");
    }

    public void BossAppear(Transform parent)
    {
        // The boss is created under the given parent, and the level-select dialog opens and the
        // game pauses once the one-shot timer fires.
        SceneDonkeySkeleton _boss = (SceneDonkeySkeleton)Singleton<FightManager>.Instance.CreateGuideBoss(GuideBossId, Vector2.zero, parent);
        _boss.GuideFall();
        TimerManager.Once(eTimerName.GuideBossDonkeyAppear, 1000, true, (args) => {
            OpenGuideDialog(EGuideType.LevelSelect);
            Singleton<GameManager>.Instance.OnGamePause(true);
        });
    }

    public void LevelSelectResume()
    {
        Singleton<GameManager>.Instance.OnGameResume();
        LevelSelectView _view = Singleton<LevelSelectCtrl>.Instance.View;
        if (_view)
        {
            _view.RollToLevelOne();
        }
    }

    public void OnGuideComplete()
    {
        GuideComplete = true;
    }
}
