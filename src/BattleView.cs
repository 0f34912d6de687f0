/*
 * Runs the battle HUD: hearts or shield, soul count, boss HP bar, wave-transition animations, the
 * settings panel, tutorial finger prompts and floating kill labels. InitUI picks the opening flow
 * by level kind. Boss and ordinary levels play an intro Spine animation, while summon levels go
 * straight to summon control, possibly after a find-monster dialog. InitEvent wires the buttons
 * and event subscriptions, and RemoveFromStage releases the subscriptions. Wave animations finish
 * in OnWaveSpineComplete, which hands control back to GameManager. mWaveChangeFlag carries a wave
 * change that arrived out of play, so ReviveRole can replay it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ValroVo;
using ValroVo.Audio;
using ValroVo.MEvent;
using ValroVo.Timer;
using ValroVo.SceneObj;
using ValroVo.UI;
using ValroVo.Utils;
using Spine.Unity;
using Spine;

public class BattleView : ViewBase
{
    #region 界面组件
    [SerializeField]
    private Text txtSoulNum;
    [SerializeField]
    private Image sprHeartHalf;
    [SerializeField]
    private Image sprHeartFull;
    [SerializeField]
    private Image sprShield;
    [SerializeField]
    private Button btnPause;
    [SerializeField]
    private Transform imageSetOpen;
    [SerializeField]
    private Button btnHome;
    [SerializeField]
    private Button btnReplay;
    [SerializeField]
    private Button btnMusic;
    [SerializeField]
    private GameObject btnMusicClose;
    [SerializeField]
    private Button btnVoice;
    [SerializeField]
    private GameObject btnVoiceClose;
    [SerializeField]
    private Button btnSet;
    private bool mSetOpen;
    [SerializeField]
    private Transform bloodFrame;
    [SerializeField]
    private Slider sliderHp;
    private EventObject mBossHpChangeHandle;
    [SerializeField]
    private Transform multiKill;
    [SerializeField]
    private Transform perfectKill;
    private EventObject mRoleHpChangeHandle;
    #endregion

    [SerializeField]
    private SkeletonGraphic waveChange;
    private bool mWaveChangeFlag;
    private TrackEntry mTrackEntryLevelBegin;
    private EventObject mWaveChangeHandle;
    private EventObject mFbSoulCoinChangeEvent;
    private EventObject mFbMultiKillEvent;
    private EventObject mFbPerfectKillEvent;

    protected override void InitUI()
    {
        // Only boss levels show the HP bar and listen for BossHpChange, so mBossHpChangeHandle
        // stays unset on other levels.
        if (GameManager.Instance.CurrentLevelInfo.IsBoss)
        {
            bloodFrame.gameObject.SetActive(true);
            mBossHpChangeHandle = EventManager.Instance.Bind(eEventType.BossHpChange, OnBossHpChange);
            OnLevelBegin();
        }
        else if (GameManager.Instance.CurrentLevelInfo.IsSummon)
        {
            bloodFrame.gameObject.SetActive(false);
            OnSummonLevelBegin();
        }
        else
        {
            bloodFrame.gameObject.SetActive(false);
            OnLevelBegin();
        }

        // OnRoleHpChange ignores its arguments, so null is enough to set the starting heart or
        // shield icon.
        OnRoleHpChange(null);
        UpdateAudioBtn();
    }

    protected override void InitEvent()
    {
        btnSet.onClick.AddListener(OnClickBtnSet);
        btnPause.onClick.AddListener(OnClickBtnPause);
        btnHome.onClick.AddListener(OnClickBtnbtnHome);
        btnReplay.onClick.AddListener(OnClickBtnReplay);
        btnMusic.onClick.AddListener(OnClickBtnMusic);
        btnVoice.onClick.AddListener(OnClickBtnVoice);
        // These five handles are released in RemoveFromStage, together with the boss handle bound
        // in InitUI.
        mRoleHpChangeHandle = EventManager.Instance.Bind(eEventType.PlayerHpChange, OnRoleHpChange);
        mWaveChangeHandle = EventManager.Instance.Bind(eEventType.WaveChange, OnWaveChange);
        mFbSoulCoinChangeEvent = EventManager.Instance.Bind(eEventType.FbSoulCoinChange, OnFbSoulCoinChange);
        mFbMultiKillEvent = EventManager.Instance.Bind(eEventType.FbMultiKill, OnFbMultiKill);
        mFbPerfectKillEvent = EventManager.Instance.Bind(eEventType.FbPerfectKill, OnFbPerfectKill);
    }

    protected override void OnDisplay()
    {
    }

    protected override void RemoveFromStage()
    {
        // mBossHpChangeHandle is assigned only on boss levels in InitUI.
        EventManager.Instance.UnBind(mBossHpChangeHandle);
        EventManager.Instance.UnBind(mFbSoulCoinChangeEvent);
        EventManager.Instance.UnBind(mFbMultiKillEvent);
        EventManager.Instance.UnBind(mFbPerfectKillEvent);
        EventManager.Instance.UnBind(mRoleHpChangeHandle);
        EventManager.Instance.UnBind(mWaveChangeHandle);
    }

    protected override void OnUpdate()
    {
    }
    
    #region 玩法引导
    public void AddFirstGroupFinger()
    {
        // Loads the GuideFinger prefab and does nothing if it cannot be loaded. Clicking the
        // finger removes it and moves the hero's group to the finger's spot, which is the centre
        // here.
        if(LoadHelper.LoadRes<GameObject>(Global.ItemDirPath, "GuideFinger", out GameObject pFingerRes))
        {
            GameObject finger = Instantiate(pFingerRes);
            finger.transform.SetParent(this.transform,false);
            finger.transform.localPosition = new Vector3(0,0,0);
            finger.GetComponent<Button>().onClick.AddListener(()=>{
                // Unity defers Destroy until after the current frame's update, so finger.transform
                // can still be read on the next line.
                Destroy(finger);
                FightManager.Instance.CurrentHero.GetComponent<ScenePlayer>().GuideGroupMove(finger.transform.localPosition);
                });
        }
    }
    /// <summary>
    /// The two fingers at x = -300 and +300 are independent. Clicking one removes only that one and
    /// moves the group to its side, and the other stays until it is clicked.
    /// </summary>
    public void AddSecondGroupFinger()
    {
        if(LoadHelper.LoadRes<GameObject>(Global.ItemDirPath, "GuideFinger", out GameObject pFingerRes))
        {
            GameObject fingerL = Instantiate(pFingerRes);
            fingerL.transform.SetParent(this.transform,false);
            fingerL.transform.localPosition = new Vector3(-300,0,0);
            fingerL.GetComponent<Button>().onClick.AddListener(()=>{
                Destroy(fingerL);
                FightManager.Instance.CurrentHero.GetComponent<ScenePlayer>().GuideGroupMove(fingerL.transform.localPosition);
                });
            GameObject fingerR = Instantiate(pFingerRes);
            fingerR.transform.SetParent(this.transform,false);
            fingerR.transform.localPosition = new Vector3(300,0,0);
            fingerR.GetComponent<Button>().onClick.AddListener(()=>{
                Destroy(fingerR);
                FightManager.Instance.CurrentHero.GetComponent<ScenePlayer>().GuideGroupMove(fingerR.transform.localPosition);
                });
        }
    }
    public void AddGuideFinger(int index)//第一次左移动,完成后指引右边，第二次右移动
    {
        GameObject finger;
        if(LoadHelper.LoadRes<GameObject>(Global.ItemDirPath, "GuideFinger", out GameObject pFingerRes))
        {
            finger = Instantiate(pFingerRes);
            finger.transform.SetParent(this.transform,false);
            // Indexes other than 0 and 1 keep the prefab's own local position, because SetParent
            // with false keeps local values.
            if(index == 0)
            {
                finger.transform.localPosition = new Vector3(-450,0,0);
            }
            else if(index == 1)
            {
                finger.transform.localPosition = new Vector3(450,0,0);    
            }
            finger.GetComponent<Button>().onClick.AddListener(()=>{
                Destroy(finger);
                FightManager.Instance.CurrentHero.GetComponent<ScenePlayer>().GuideWaveMove(index);
                // Chaining: the index 0 finger at x = -450 spawns the index 1 finger at x = 450
                // once clicked. Clicking that one calls GuideWaveMove(1) and ends the sequence.
                if(index == 0)
                {
                    AddGuideFinger(1);
                }
                });
        }

    }
    #endregion

    #region SpineComplete


    /// <summary>
    /// Replays a wave change that was deferred while the game was out of play, and reports whether
    /// one was pending. The flag is cleared only in the wave completion callback, so this can
    /// return true again until that animation has finished.
    /// </summary>
    public bool ReviveRole()
    {
        if(mWaveChangeFlag)
        {
            OnWaveChange();
        }
        return mWaveChangeFlag;
    }
    #endregion

    #region Button事件
    private void OnClickBtnSet()
    {
        mSetOpen = !mSetOpen;
        // btnPause is shown only while the panel is open. Clicking it closes the panel and resumes
        // play, so the game stays paused only as long as the panel is open.
        if (mSetOpen)
        {
            btnPause.gameObject.SetActive(true);
            GameManager.Instance.OnGamePause(true);
            DataPointCtrl.Instance.SendLevelEvent(DPLevel.EOPType.stop, 0f,false,0,"");
        }
        else
        {
            btnPause.gameObject.SetActive(false);
            GameManager.Instance.OnGameResume();
        }
        // The panel opens and closes by scaling Y between 0 and 1 over 0.3. The true flag makes
        // the tween independent of Time.timeScale, so the panel still animates while the game is
        // paused.
        imageSetOpen.DOScale(new Vector2(1f, mSetOpen ? 1 : 0), 0.3f).SetEase(Ease.Linear).SetUpdate(UpdateType.Normal, true);
    }
    private void OnClickBtnPause()
    {
        // Resets mSetOpen so that the next settings click reopens the panel instead of closing it.
        mSetOpen = false;
        btnPause.gameObject.SetActive(false);
        GameManager.Instance.OnGameResume();
        imageSetOpen.DOScale(new Vector2(1f, 0), 0.3f).SetEase(Ease.Linear).SetUpdate(UpdateType.Normal, true);
    }
    private void OnClickBtnbtnHome()
    {
        // Home and replay do nothing until the guide is complete.
        if(!GuideCtrl.Instance.GuideComplete)
        {
            return;
        }
        // Resumes first so the game does not leave the battle still in the paused state.
        GameManager.Instance.OnGameResume();
        GameManager.Instance.ReturnMenu();
        DataPointCtrl.Instance.SendLevelEvent(DPLevel.EOPType.quit, 0f, false, 0,"");
    }
    private void OnClickBtnReplay()
    {
        if(!GuideCtrl.Instance.GuideComplete)
        {
            return;
        }
        GameManager.Instance.OnGameResume();
        GameManager.Instance.ReplayGame();
        DataPointCtrl.Instance.SendLevelEvent(DPLevel.EOPType.refresh, 0f, false, 0,"");
    }
    private void OnClickBtnMusic()
    {
        AudioManager.Instance.ChangeMusicState();
        // The close overlay follows the mute state read back after the toggle, not a value kept in
        // this view.
        btnMusicClose.SetActive(AudioManager.Instance.MusicMute);
    }
    private void OnClickBtnVoice()
    {
        AudioManager.Instance.ChangeVoiceState();
        btnVoiceClose.SetActive(AudioManager.Instance.SoundMute);
    }
    private void UpdateAudioBtn()
    {
        btnMusicClose.SetActive(AudioManager.Instance.MusicMute);
        btnVoiceClose.SetActive(AudioManager.Instance.SoundMute);
    }
    #endregion

    #region EventHandle
    private void OnBossHpChange(params object[] args)
    {
        // Reads args[1] as the current HP and args[2] as the total, and args[0] is unused.
        // Unboxing needs them to be exactly float. For example, 30 of 120 sets the bar to 0.25.
        float currHp = (float)args[1];
        float totalHp = (float)args[2];
        sliderHp.value = currHp / totalHp;    
    }
    private void OnRoleHpChange(params object[] args)
    {
        // A shield hides both hearts. Without one, the full heart shows at full HP and the half
        // heart otherwise. If there is no current hero, the heart icons are left as they were.
        if (GameManager.Instance.ShieldValue)
        {
            sprHeartFull.gameObject.SetActive(false);
            sprHeartHalf.gameObject.SetActive(false);
            sprShield.gameObject.SetActive(true);
        }
        else
        {
            sprShield.gameObject.SetActive(false);
            ScenePlayer player = FightManager.Instance.CurrentHero;
            if (player)
            {
                if (player.FullHp())
                {
                    sprHeartFull.gameObject.SetActive(true);
                    sprHeartHalf.gameObject.SetActive(false);
                }
                else
                {
                    sprHeartFull.gameObject.SetActive(false);
                    sprHeartHalf.gameObject.SetActive(true);
                }
            }
        }
    }

    private void OnLevelBegin()
    {
        var waveCount = GameManager.Instance.CurrentLevelInfo.WaveInfos.Length;
        // Only levels with 3 to 5 waves have intro animations. Others get no animation and no
        // Complete handler.
        if (waveCount < 3 || waveCount > 5)
        {
            return;
        }
        waveChange.gameObject.SetActive(true);
        // The intro clip is named "<wave count>_0", for example "4_0" for a four-wave level.
        string showStr = string.Format("{0}_0", waveCount);
        // The track entry is kept so that OnWaveSpineComplete can tell the intro apart from wave
        // transitions.
        mTrackEntryLevelBegin = waveChange.AnimationState.SetAnimation(0, showStr, false);
        // This is the only place the Complete handler is attached, and OnWaveChange's animations
        // depend on it to finish the transition.
        waveChange.AnimationState.Complete += OnWaveSpineComplete;
        AudioManager.Instance.PlaySound(ESoundName.Roll);
    }
    private void OnSummonLevelBegin()
    {
        var findMonsterId = GameManager.Instance.CurrentWaveInfo.FindMonster;
        // A positive FindMonster id on the current wave shows its dialog first, and summon control
        // starts when that dialog closes.
        if (findMonsterId > 0)
        {
            FindMonsterCtrl.Instance.OpenFindMonsterDialog(findMonsterId);
            FindMonsterCtrl.Instance.SetCloseCallback(GameManager.Instance.OnGameControlSummon);
        }
        else
        {
            GameManager.Instance.OnGameControlSummon();
        }
    }
    private void OnWaveChange(params object[] args)
    {
        // Out of play, the change is only remembered. ReviveRole calls this method again later.
        if (!GameManager.Instance.InGame)
        {
            mWaveChangeFlag = true;
            return;
        }

        var waveCount = GameManager.Instance.CurrentLevelInfo.WaveInfos.Length;
        var wave = GameManager.Instance.CurrentWave;
        waveChange.gameObject.SetActive(true);
        // Wave clips are named "<wave count>_<current wave>", for example "5_2". The entry is not
        // stored, so its completion counts as a wave transition.
        string showStr = string.Format("{0}_{1}", waveCount, wave);
        waveChange.AnimationState.SetAnimation(0, showStr, false);
        AudioManager.Instance.PlaySound(ESoundName.Roll);
    }
    private void OnFbSoulCoinChange(params object[] args)
    {
        // args[0] must be a boxed int holding the new soul total.
        int num = (int)args[0];
        
        txtSoulNum.text = num.ToString();
    }
    private void OnFbMultiKill(params object[] args)
    {
        // args[0] is the kill count and args[1] is a Vector3 used as the local position under this
        // view. A count of 3 shows "X3".
        int num = (int)args[0];
        Vector3 worldPos = (Vector3)args[1];

        // The template is cloned and then activated, because the template object itself may be
        // kept inactive.
        Transform go = Instantiate(multiKill);
        go.gameObject.SetActive(true);
        go.SetParent(transform, false);
        go.localPosition = worldPos;
        go.GetComponentInChildren<Text>().text = string.Format("X{0}", num);
        
        TimerManager.Once(eTimerName.FbKillNumDisappear, 1000, false, (a) =>
        {
            // Unity's object test is false once the label or this view has been destroyed, so the
            // callback skips labels that are already gone.
            if (go)
            {
                Destroy(go.gameObject);
            }
        }, null);
    }
    private void OnFbPerfectKill(params object[] args)
    {
        // Like OnFbMultiKill, but args[0] is the position and the label has no count.
        Vector3 worldPos = (Vector3)args[0];

        Transform go = Instantiate(perfectKill);
        go.gameObject.SetActive(true);
        go.SetParent(transform, false);
        go.localPosition = worldPos;
        TimerManager.Once(eTimerName.FbKillNumDisappear, 1000, false, (a) =>
        {
            if (go)
            {
                Destroy(go.gameObject);
            }
        });
    }
    #endregion
    
    #region Events
    /// <summary>
    /// Handles the end of both the level intro and the wave transitions on the waveChange skeleton.
    /// </summary>
    private void OnWaveSpineComplete(TrackEntry trackEntry)
    {
        Debug.LogFormat("{0}:OnWaveSpineComplete {1}", GetType().Name, trackEntry.Animation.Name);
        waveChange.gameObject.SetActive(false);
        
        // The find-monster id is read from the current wave, whichever animation just finished.
        var findMonsterId = GameManager.Instance.CurrentWaveInfo.FindMonster;
        UnityEngine.Events.UnityAction closeCallback;
        // Clearing the stored intro entry makes every later completion take the wave-transition
        // branch.
        if (trackEntry == mTrackEntryLevelBegin)
        {
            mTrackEntryLevelBegin = null;
            closeCallback = GameManager.Instance.SpineCompleteCallback;
        }
        else
        {
            closeCallback = () =>
            {
                // After a wave transition, control returns to GameManager, the next wave is set
                // up, and any deferred wave change is marked as handled.
                GameManager.Instance.OnGameControl();
                GameManager.Instance.InitWave();
                if (mWaveChangeFlag)
                {
                    mWaveChangeFlag = false;
                }
            };
        }

        
        // With a find-monster id, the chosen callback waits until the dialog closes. Otherwise it
        // runs at once.
        if (findMonsterId > 0)
        {
            FindMonsterCtrl.Instance.OpenFindMonsterDialog(findMonsterId);
            FindMonsterCtrl.Instance.SetCloseCallback(closeCallback);
            return;
        }
        closeCallback();
    }
    #endregion
}
