/*
 * Shows the defeat result. A dart flies in, the score counts up from zero to GameManager.FbSoul
 * over about one second in OnUpdate, and then the stored best score for the current level is
 * updated. The player can watch a rewarded ad to revive, replay, or return to the menu. Replay and
 * home first revive the role if RoleRecoverHp is set and clear the round's soul coins before
 * resuming. Analytics events are sent on entry, on removal and for each ad state.
 */
using static AutoConfig;
using DG.Tweening;
using ValroVo;
using ValroVo.Audio;
using ValroVo.UI;
using ValroVo.Utils;
using UnityEngine;
using UnityEngine.UI;

public class SettlementFailDialog : DialogBase
{
    [SerializeField]
    private Transform sprDartsOne = null;
    [SerializeField]
    private Text textScore = null;
    [SerializeField]
    private Text textBestScore = null;
    [SerializeField]
    private Transform sprRefreshRecord = null;

    [SerializeField]
    private Button btnAd = null;
    [SerializeField]
    private Button btnReplay = null;
    [SerializeField]
    private Button btnHome = null;

    private bool mSoulChange = true;
    
    /// <summary>
    /// Elapsed seconds of the count-up, used directly as the Lerp factor.
    /// </summary>
    private float mTime = 0;
    
    protected override void InitUI()
    {
        InitDartsInfo();
        UpdateBtnInfo();
        
        // 数据埋点
        Singleton<DataPointCtrl>.Instance.SendEnterSceneEvent(DPEnterScene.EType.resultLose);
    }

    protected override void InitEvent()
    {
        btnAd.onClick.AddListener(OnClickBtnAd);
        btnReplay.onClick.AddListener(OnClickBtnReplay);
        btnHome.onClick.AddListener(OnClickBtnHome);
    }

    protected override void OnDisplay()
    {
    }

    protected override void RemoveFromStage()
    {
        // 数据埋点
        Singleton<DataPointCtrl>.Instance.SendLevelEvent(DPLevel.EOPType.fail, Singleton<GameManager>.Instance.FbSoul, 
            false, 1, Singleton<GameManager>.Instance.MonsterName);
    }

    protected override void OnUpdate()
    {
        if (mSoulChange)
        {
            // Mathf.Lerp clamps the factor, so with FbSoul 200 and mTime 0.25 the text shows 50,
            // and it never exceeds 200.
            float v = Mathf.Lerp(0, Singleton<GameManager>.Instance.FbSoul * 1.0f, mTime);
            textScore.text = Mathf.Floor(v).ToString();
            if (mTime >= 1f)
            {
                mSoulChange = false;
                
                // 检测最高记录
                CheckBestScore();
            }

            // Time advances after the check, so the frame that reaches 1 has already drawn the
            // exact FbSoul. Clearing mSoulChange makes CheckBestScore run once.
            mTime += Time.deltaTime;
        }
    }
    
    private void OnClickBtnAd()
    {
        // 看广告
        Singleton<AdManager>.Instance.ShowRewardedVideoAd(AdCallback);
        
        // 数据埋点
        Singleton<DataPointCtrl>.Instance.SendRewardAdEvent(DPRewardAD.ESceneType.rebirth, DPRewardAD.EOPType.click, "1");
    }

    private void OnClickBtnReplay()
    {
        // 恢复复活道具
        if (Singleton<GameManager>.Instance.RoleRecoverHp)
        {
            Singleton<GameManager>.Instance.ReviveRole();
        }
        
        // 清除本轮挑战
        Singleton<GameManager>.Instance.ClearFbSoulCoin();
        
        Singleton<GameManager>.Instance.OnGameResume();
        Singleton<GameManager>.Instance.ReplayGame();
    }

    private void OnClickBtnHome()
    {
        // 恢复复活道具
        if (Singleton<GameManager>.Instance.RoleRecoverHp)
        {
            Singleton<GameManager>.Instance.ReviveRole();
        }
        
        // 清除本轮挑战
        Singleton<GameManager>.Instance.ClearFbSoulCoin();
        
        Singleton<GameManager>.Instance.OnGameResume();
        Singleton<GameManager>.Instance.ReturnMenu();
    }

    private void InitDartsInfo()
    {
        var tween = sprDartsOne.DOLocalMove(
            new Vector3(-343, 560, 0), 
            0.3f);
        tween.SetEase(Ease.Linear);
        // Updates independently of Time.timeScale, so the dart still moves when the time scale is
        // 0.
        tween.SetUpdate(UpdateType.Normal, true);
        tween.onComplete = () =>
        {
            Singleton<AudioManager>.Instance.PlaySound(ESoundName.SettlementDarts);
        };
    }
    
    private void UpdateBtnInfo()
    {
        var getHpTag = Singleton<GameManager>.Instance.RoleRecoverHp;
        // The revive ad is offered only while RoleRecoverHp is false, and AdCallback applies the
        // same check on Finish.
        btnAd.gameObject.SetActive(!getHpTag);
    }
    
    /// <summary>
    /// 检测最高记录
    /// </summary>
    private void CheckBestScore()
    {
        GameManager gameManager = Singleton<GameManager>.Instance;
        var storageData = Singleton<StorageManager>.Instance.GetStorageData();

        // A level with no stored record counts as best 0, so any positive score sets a record.
        if (!storageData.BestScores.TryGetValue(gameManager.CurrentLevel, out int bs))
        {
            bs = 0;
        }

        if (gameManager.FbSoul > bs)
        {
            bs = gameManager.FbSoul;
            sprRefreshRecord.gameObject.SetActive(true);
        }
        else
        {
            sprRefreshRecord.gameObject.SetActive(false);
        }
        
        // The best is written back in both branches, and DataChange flags the storage as modified.
        // Example: a stored 120 with FbSoul 150 stores 150 and shows the record badge; FbSoul 100
        // keeps 120 and hides it.
        storageData.BestScores[gameManager.CurrentLevel] = bs;
        Singleton<StorageManager>.Instance.DataChange = true;
        textBestScore.text = bs.ToString();
    }


    private void AdCallback(AdState state, params string[] err)
    {
        switch (state)
        {
            case AdState.Finish:
                // Finish does nothing when RoleRecoverHp is already set.
                if (Singleton<GameManager>.Instance.RoleRecoverHp) return;

                Singleton<GameManager>.Instance.ReviveRole();
                Singleton<GameManager>.Instance.OnGameResume();
                // Closing here returns to the running game, unlike the replay and home buttons,
                // which leave through ReplayGame or ReturnMenu.
                Close();
                
                // 数据埋点
                Singleton<DataPointCtrl>.Instance.SendLevelEvent(DPLevel.EOPType.rebirth, 0f, false, 0, "");
                Singleton<DataPointCtrl>.Instance.SendRewardAdEvent(DPRewardAD.ESceneType.rebirth, DPRewardAD.EOPType.done, "0");
                break;
            // Skip and Close share a branch and report the first error argument as the cancel
            // reason.
            case AdState.Skip:
            case AdState.Close:
                // 数据埋点
                Singleton<DataPointCtrl>.Instance.SendRewardAdEvent(DPRewardAD.ESceneType.rebirth, DPRewardAD.EOPType.cancel, err[0]);
                break;
            case AdState.Error:
                Singleton<SysInfoCtrl>.Instance.AppendMsg("广告准备中，请稍后再试");
                // 数据埋点
                Singleton<DataPointCtrl>.Instance.SendRewardAdEvent(DPRewardAD.ESceneType.rebirth, DPRewardAD.EOPType.cancel, err[0]);
                break;
            case AdState.Click:
                // 数据埋点
                Singleton<DataPointCtrl>.Instance.SendRewardAdEvent(DPRewardAD.ESceneType.rebirth, DPRewardAD.EOPType.click_ad, "0");
                break;
            case AdState.Show:
                // 数据埋点
                Singleton<DataPointCtrl>.Instance.SendRewardAdEvent(DPRewardAD.ESceneType.rebirth, DPRewardAD.EOPType.show, "0");
                // Besides the analytics event, Show marks AdManager.AdShow as true.
                Singleton<AdManager>.Instance.AdShow = true;
                break;
        }
    }
}
