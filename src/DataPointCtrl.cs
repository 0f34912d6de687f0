/*
 * Builds analytics events and sends them to MySDKManager.SendEventToUmengAndVolcano under an event
 * id. Each Send method fills one DataPointBase subclass and serializes it with Newtonsoft.Json.
 * The JSON includes all public fields, including the base fields version, money, key, maxLevelID
 * and maxRound, which the constructor gathers. Level events and rewarded-ad events are timed in
 * pairs: an enter or click call stores a start time, and each later call of that kind reports
 * whole seconds since then. Guide events are the only ones filtered, and they stop once the save
 * marks the guide complete.
 */
using ValroVo;
using ValroVo.Utils;
using Newtonsoft.Json;
using UnityEngine;

public class DataPointCtrl : Singleton<DataPointCtrl>
{
    /// <summary>
    /// Set only by SendLevelEvent(enter) and read by every other level op. A success sent with no
    /// enter before it measures from 0.
    /// </summary>
    private long mLevelRecordTime;
    /// <summary>
    /// Shared by all rewarded-ad scenes, so a click in one scene restarts the timer for every
    /// scene.
    /// </summary>
    private long mRewardAdRecordTime;

    /// <summary>
    /// 进入场景打点
    /// </summary>
    /// <param name="id"></param>
    public void SendEnterSceneEvent(DPEnterScene.EType id)
    {
        string jsonData=JsonConvert.SerializeObject(new DPEnterScene(){scene= GameUtils.GetEnumString(id)});
        MySDKManager.GetInstance().SendEventToUmengAndVolcano(GameUtils.GetEnumString(EEventId.enterSceneEvent), jsonData);
    }
    /// <summary>
    /// 关卡相关
    /// </summary>
    /// <param name="op"></param>
    /// <param name="rewardMoney"></param>
    /// <param name="isDouble"></param>
    /// <param name="star"></param>
    /// <param name="monsterName"></param>
    public void SendLevelEvent(DPLevel.EOPType op, float rewardMoney=0, bool isDouble = false, int star = 0, string monsterName = "")
    {
        int duration = 0;
        if (op == DPLevel.EOPType.enter)
        {
            mLevelRecordTime = TimeUtils.Now;
        }
        else
        {
            // The long difference is divided by 1000 in integer arithmetic before flooring, so
            // 65432 elapsed units give 65. Two ops after one enter both measure from that same
            // enter.
            duration = Mathf.FloorToInt((TimeUtils.Now - mLevelRecordTime) / 1000);
        }

        // Used below without a null check, unlike in the DataPointBase constructor, so saved data
        // must exist when a level event is sent.
        var data = StorageManager.Instance.GetStorageData();
        // rewardStar comes from the saved DartsCoin total, while star comes from the argument.
        string jsonData=JsonConvert.SerializeObject(new DPLevel()
        {
            op =GameUtils.GetEnumString(op),
            duration=duration,
            levelID=GameManager.Instance.CurrentLevel.ToString(),
            round=GameManager.Instance.CurrentWave,
            acterName=data.CurrentRoleId.ToString(),
            rewardMoney=rewardMoney,
            isDouble=isDouble,
            rewardStar=data.DartsCoin,
            star=star,
            monsterName=monsterName
        });
        MySDKManager.GetInstance().SendEventToUmengAndVolcano(GameUtils.GetEnumString(EEventId.levelEvent), jsonData);
    }
    /// <summary>
    /// 奖励视频相关
    /// </summary>
    /// <param name="scene"></param>
    /// <param name="op"></param>
    /// <param name="status"></param>
    public void SendRewardAdEvent(DPRewardAD.ESceneType scene, DPRewardAD.EOPType op, string status="0")
    {
        int duration = 0;
        // A click starts the timer. Show, done, cancel and click_ad then report the seconds since
        // the latest click, computed the same way as level durations.
        if (op == DPRewardAD.EOPType.click)
        {
            mRewardAdRecordTime = TimeUtils.Now;
        }
        else
        {
            duration = Mathf.FloorToInt((TimeUtils.Now - mRewardAdRecordTime) / 1000);
        }
        string jsonData = JsonConvert.SerializeObject(new DPRewardAD()
        {
            scene = GameUtils.GetEnumString(scene),
            op = GameUtils.GetEnumString(op),
            status=status,
            duration= duration,
            levelID =GameManager.Instance.CurrentLevel.ToString()
        });
        MySDKManager.GetInstance().SendEventToUmengAndVolcano(GameUtils.GetEnumString(EEventId.rewardAdEvent),jsonData);
    }
    /// <summary>
    /// 插屏广告相关
    /// </summary>
    /// <param name="scene"></param>
    /// <param name="op"></param>
    /// <param name="status"></param>
    public void SendInterstitialAdEvent(DPInterstitialAD.ESceneType scene, DPInterstitialAD.EOPType op,string status = "0")
    {
        // Interstitial events carry no duration. Scene and op go through GetEnumString, and status
        // defaults to "0".
        string jsonData = JsonConvert.SerializeObject(new DPInterstitialAD()
        {
            scene = GameUtils.GetEnumString(scene),
            op = GameUtils.GetEnumString(op),
            status=status,
            levelID =GameManager.Instance.CurrentLevel.ToString()
            
        });
        MySDKManager.GetInstance().SendEventToUmengAndVolcano(GameUtils.GetEnumString(EEventId.fullVideoAdEvent),jsonData);
    }
    /// <summary>
    /// 开屏广告相关
    /// </summary>
    /// <param name="scene"></param>
    /// <param name="op"></param>
    /// <param name="status"></param>
    public void SendSplashAdEvent(DPSplashAD.ESceneType scene, DPSplashAD.EOPType op,string status = "0")
    {
        // Splash events have no levelID field of their own; they carry only the base fields plus
        // scene, op and status.
        string jsonData = JsonConvert.SerializeObject(new DPSplashAD()
        {
            scene = GameUtils.GetEnumString(scene),
            op = GameUtils.GetEnumString(op),
            status=status
        });
        MySDKManager.GetInstance().SendEventToUmengAndVolcano(GameUtils.GetEnumString(EEventId.openAdEvent),jsonData);
    }
    /// <summary>
    /// 引导事件
    /// </summary>
    /// <param name="step"></param>
    public void SendGuideEvent(string step)
    {
        var storageData = StorageManager.Instance.GetStorageData();
        // Null save data does not block the event; only a save marked GuideComplete does.
        if (storageData!=null && storageData.GuideComplete)
        {
            return;
        }
        string jsonData=JsonConvert.SerializeObject(new DPGuide()
        {
            step=step,
        });
        MySDKManager.GetInstance().SendEventToUmengAndVolcano(GameUtils.GetEnumString(EEventId.guideEvent), jsonData);
    }
    /// <summary>
    /// 英雄事件
    /// </summary>
    /// <param name="name"></param>
    /// <param name="costMoney"></param>
    /// <param name="costStar"></param>
    public void SendHeroEvent(string name, float costMoney, float costStar)
    {
        string jsonData=JsonConvert.SerializeObject(new DPHero()
        {
            name = name,
            costMoney = costMoney,
            costStar = costStar
        });
        MySDKManager.GetInstance().SendEventToUmengAndVolcano(GameUtils.GetEnumString(EEventId.heroEvent), jsonData);

    }
    /// <summary>
    /// 匕首事件特效事件
    /// </summary>
    /// <param name="name"></param>
    /// <param name="costMoney"></param>
    /// <param name="costStar"></param>
    public void SendEffectEvent(string name, float costMoney, float costStar)
    {
        // Effect purchases use the same shape as hero purchases and differ only in the event id.
        string jsonData=JsonConvert.SerializeObject(new DPEffect()
        {
            name = name,
            costMoney = costMoney,
            costStar = costStar
        });
        MySDKManager.GetInstance().SendEventToUmengAndVolcano(GameUtils.GetEnumString(EEventId.effectEvent), jsonData);

    }
    /// <summary>
    /// 活动参与情况
    /// </summary>
    /// <param name="type"></param>
    /// <param name="id"></param>
    /// <param name="status"></param>
    public void SendTaskEvent(DPTask.EType type, string id, string status)
    {
        // type.ToString() sends the enum member name, such as "daily", while the other enums go
        // through GameUtils.GetEnumString.
        string jsonData = JsonConvert.SerializeObject(new DPTask()
        {
            type = type.ToString(),
            id = id,
            status = status,
        });
        MySDKManager.GetInstance().SendEventToUmengAndVolcano(GameUtils.GetEnumString(EEventId.taskEvent), jsonData);

    }

}
