/*
 * Shows the victory result. Stars start at one and gain one each for full hero health and full
 * soul, and that many darts fly in one after another through chained tween callbacks. When the
 * last dart lands, the score counts up to FbSoul over about a second. CheckBestScore then stores
 * the level's best score and stars, banks the soul coins and unlocks the replay and next buttons.
 * A rewarded ad grants the collected soul a second time, at most once per dialog.
 */
using static AutoConfig;
using DG.Tweening;
using ValroVo;
using ValroVo.Audio;
using ValroVo.MEvent;
using ValroVo.SceneObj;
using ValroVo.UI;
using ValroVo.Utils;
using UnityEngine;
using UnityEngine.UI;

public class SettlementSucDialog : DialogBase
{
	[SerializeField]
    private Transform sprDartsOne = null;
    [SerializeField]
    private Transform sprDartsTwo = null;
    [SerializeField]
    private Transform sprDartsThree = null;
    
    [SerializeField]
    private Transform sprSoul = null;
    [SerializeField]
    private Transform sprSoulNot = null;
    [SerializeField]
    private Transform sprHeart = null;
    [SerializeField]
    private Transform sprHeartNot = null;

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
    private Button btnNext = null;

    [SerializeField]
    private SceneEffect effectNode = null;
    [SerializeField]
    private ParticleSystem effectTrail = null;
    [SerializeField]
    private Transform trailEnd = null;
    
    /// <summary>
    /// Stays false until the darts finish, so the count-up in OnUpdate waits for OnStarOver.
    /// </summary>
    private bool mSoulChange = false;
    
    /// <summary>
    /// Star count from 1 to 3, set in InitDartsInfo and saved to LevelStars and sent with the
    /// success event.
    /// </summary>
    private int mStarNum = 1;
    
    private float mTime = 0;
    
    /// <summary>
    /// Blocks replay and next until CheckBestScore has saved the record and stars and banked the
    /// coins.
    /// </summary>
    private bool mCanClick = false;

    /// <summary>
    /// Set on the first finished ad so the doubling reward cannot be granted twice.
    /// </summary>
    private bool mDoubleFlag = false;
    
    /// <summary>
    /// Zero until the count-up ends, then the FbSoul value at that moment.
    /// </summary>
    private float mGetSoul = 0;

    protected override void InitUI()
    {
        InitDartsInfo();
        
        // 数据埋点
        Singleton<DataPointCtrl>.Instance.SendEnterSceneEvent(DPEnterScene.EType.resultWin);
    }
    
    protected override void InitEvent()
    {
        btnAd.onClick.AddListener(OnClickBtnAd);
        btnReplay.onClick.AddListener(OnClickBtnReplay);
        btnNext.onClick.AddListener(OnClickBtnNext);
    }
    
    protected override void OnDisplay()
    {
    }
    
    protected override void RemoveFromStage()
    {
        // 数据埋点
        Singleton<DataPointCtrl>.Instance.SendLevelEvent(DPLevel.EOPType.success, Singleton<GameManager>.Instance.FbSoul, 
            mDoubleFlag, mStarNum, "");
    }
    
    protected override void OnUpdate()
    {
        if (mSoulChange)
        {
            // This is the same clamped Lerp as in the defeat dialog: FbSoul 300 at mTime 0.5 shows
            // 150.
            float v = Mathf.Lerp(0, Singleton<GameManager>.Instance.FbSoul * 1.0f, mTime);
            textScore.text = Mathf.Floor(v).ToString();
            if (mTime >= 1f)
            {
                mSoulChange = false;
                mGetSoul = Singleton<GameManager>.Instance.FbSoul;
                
                // 检测最高记录
                CheckBestScore();
            }

            // Time advances after the check, so the final frame shows the full FbSoul before
            // CheckBestScore runs once.
            mTime += Time.deltaTime;
        }
    }
    
    /// <summary>
    /// The ad button has no mCanClick guard, so the ad can be watched while the count-up is still
    /// running.
    /// </summary>
    private void OnClickBtnAd()
    {
        // 看广告
        Singleton<AdManager>.Instance.ShowRewardedVideoAd(AdCallback);
        
        // 数据埋点
        Singleton<DataPointCtrl>.Instance.SendRewardAdEvent(DPRewardAD.ESceneType.resultDouble, DPRewardAD.EOPType.click, "1");
    }

    private void OnClickBtnReplay()
    {
        // Ignored until CheckBestScore sets mCanClick, because leaving earlier would skip the
        // record, star and coin updates.
        if(!mCanClick) return;
        Close();
        Singleton<GameManager>.Instance.ReplayGame();
    }

    private void OnClickBtnNext()
    {
        if (!mCanClick) return;
        Close();
        Singleton<GameManager>.Instance.EnterNextGame();
    }

    private void AdCallback(AdState state, params string[] err)
    {
        switch (state)
        {
            case AdState.Finish:
                // A second Finish callback returns early, so the reward is granted only once.
                if (mDoubleFlag) return;
                mDoubleFlag = true;
                // The collected soul again: FbSoul until the count-up banks it, then mGetSoul.
                float SoulGet = Singleton<GameManager>.Instance.FbSoul + this.mGetSoul;
                
                Singleton<MoneyCtrl>.Instance.AddSoul(SoulGet, true);
                // 灵魂币特效
                PlaySoulEffect();
                textScore.text = Mathf.Floor(SoulGet * 2.0f).ToString();
                // 数据埋点
                Singleton<DataPointCtrl>.Instance.SendRewardAdEvent(DPRewardAD.ESceneType.resultDouble, DPRewardAD.EOPType.done, "0");
                break;
            case AdState.Skip:
            case AdState.Close:
                // 数据埋点
                Singleton<DataPointCtrl>.Instance.SendRewardAdEvent(DPRewardAD.ESceneType.resultDouble, DPRewardAD.EOPType.cancel, err[0]);
                break;
            case AdState.Error:
                Singleton<SysInfoCtrl>.Instance.AppendMsg("广告准备中，请稍后再试");
                // 数据埋点
                Singleton<DataPointCtrl>.Instance.SendRewardAdEvent(DPRewardAD.ESceneType.resultDouble, DPRewardAD.EOPType.cancel, err[0]);
                break;
            case AdState.Click:
                // 数据埋点
                Singleton<DataPointCtrl>.Instance.SendRewardAdEvent(DPRewardAD.ESceneType.resultDouble, DPRewardAD.EOPType.click_ad, "0");
                break;
            case AdState.Show:
                // 数据埋点
                Singleton<DataPointCtrl>.Instance.SendRewardAdEvent(DPRewardAD.ESceneType.resultDouble, DPRewardAD.EOPType.show, "0");
                Singleton<AdManager>.Instance.AdShow = true;
                break;
        }
    }

    private void InitDartsInfo()
    {
        // Each met condition swaps its icon and adds a star: full health and full soul together
        // give 3, and neither gives 1.
        if (Singleton<FightManager>.Instance.CurrentHero.FullHp())
        {
            sprHeart.gameObject.SetActive(true);
            sprHeartNot.gameObject.SetActive(false);
            mStarNum++;
        }
        else
        {
            sprHeart.gameObject.SetActive(false);
            sprHeartNot.gameObject.SetActive(true);
        }
        
        if (Singleton<GameManager>.Instance.FullSoul())
        {
            sprSoul.gameObject.SetActive(true);
            sprSoulNot.gameObject.SetActive(false);
            mStarNum++;
        }
        else
        {
            sprSoul.gameObject.SetActive(false);
            sprSoulNot.gameObject.SetActive(true);
        }
        
        var tween = sprDartsOne.DOLocalMove(
            new Vector3(-343, 560, 0), 
            0.3f);
        tween.SetEase(Ease.Linear);
        tween.SetUpdate(UpdateType.Normal, true);
        // CheckStarTwo continues the chain once the first dart lands.
        tween.onComplete = CheckStarTwo;
    }
    
    private void CheckStarTwo()
    {
        Singleton<AudioManager>.Instance.PlaySound(ESoundName.SettlementDarts);
        
        if (mStarNum == 1)
        {
            OnStarOver();
            return;
        }
        
        var tween = sprDartsTwo.DOLocalMove(
            new Vector3(0, 680, 0), 
            0.3f);
        tween.SetEase(Ease.Linear);
        tween.SetUpdate(UpdateType.Normal, true);
        tween.onComplete = CheckStarThree;
    }
    
    private void CheckStarThree()
    {
        // With two stars, the second dart's landing sound comes from OnStarOver. With three, it is
        // played here, and OnStarOver plays the sound for the third dart.
        if (mStarNum == 2)
        {
            OnStarOver();
            return;
        }
            
        Singleton<AudioManager>.Instance.PlaySound(ESoundName.SettlementDarts);
        
        var tween = sprDartsThree.DOLocalMove(
            new Vector3(344, 560, 0), 
            0.3f);
        tween.SetEase(Ease.Linear);
        tween.SetUpdate(UpdateType.Normal, true);
        tween.onComplete = OnStarOver;
    }
    
    private void OnStarOver()
    {
        Singleton<AudioManager>.Instance.PlaySound(ESoundName.SettlementDarts);
        
        mSoulChange = true;
        textScore.text = "0";
        
        Singleton<AudioManager>.Instance.PlaySound(ESoundName.SettleSucCoinIncrease);
        
        // 灵魂币特效
        PlaySoulEffect();
    }
    
    private void PlaySoulEffect()
    {
        // 灵魂币拖尾
        effectNode.PlayEffect();
        // Spawns ten copies of the effectTrail template, activates them and places each at
        // effectNode's origin. SetPoints receives the local positions of effectNode and trailEnd
        // as the path.
        for (int i = 0; i < 10; ++i)
        {
            var obj = Instantiate(effectTrail.gameObject);
            obj.gameObject.SetActive(true);
            obj.transform.SetParent(effectNode.transform, false);
            obj.transform.localPosition = Vector3.zero;
            obj.GetComponent<EffectCommonCoin>().SetPoints(effectNode.transform.localPosition, trailEnd.localPosition);
        }
    }
    
    /// <summary>
    /// 检测最高记录
    /// </summary>
    private void CheckBestScore()
    {
        GameManager gameManager = Singleton<GameManager>.Instance;
        var storageData = Singleton<StorageManager>.Instance.GetStorageData();

        // A missing level record counts as 0.
        if (!storageData.BestScores.TryGetValue(gameManager.CurrentLevel, out int bs))
        {
            bs = 0;
        }
        
        // A new record replaces bs and pops the badge from triple scale down to normal in 0.1
        // seconds, ignoring Time.timeScale.
        if (gameManager.FbSoul > bs)
        {
            bs = gameManager.FbSoul;
            sprRefreshRecord.gameObject.SetActive(true);
            
            sprRefreshRecord.transform.localScale = new Vector3(3, 3, 1);
            sprRefreshRecord.transform.DOScale(Vector3.one, 0.1f)
                .SetEase(Ease.Linear)
                .SetUpdate(UpdateType.Normal, true);
        }
        
        // Written back whether or not it changed, so a level without an entry gets one here.
        storageData.BestScores[gameManager.CurrentLevel] = bs;
        textBestScore.text = bs.ToString();

        // 结算钻石
        Singleton<GameManager>.Instance.AddFbSoulCoin();

        // 保存关卡难度
        if (storageData.LevelStars.ContainsKey(gameManager.CurrentLevel))
        {
            // The stored stars are overwritten by this run's count, so a later one-star clear
            // replaces an earlier three.
            storageData.LevelStars[gameManager.CurrentLevel] = mStarNum;
        }
        else
        {
            storageData.LevelStars.Add(gameManager.CurrentLevel, mStarNum);
        }
        
        // Replay and next respond only from here on, once the record, coins and stars are saved.
        mCanClick = true;
        Singleton<AudioManager>.Instance.PlaySound(ESoundName.SettleSucCoin);
    }
}
