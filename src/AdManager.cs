/*
 * Decides whether a rewarded, interstitial or splash ad may be shown through MySDKManager. Each
 * Show method runs its checks in order: debug switch, level limit, then a cooldown for
 * interstitial and splash ads. Most failed checks report AdState.Finish to the callback at once.
 * When all checks pass, the method stamps the time and hands the callback to the SDK layer.
 */
using ValroVo;
using ValroVo.Utils;
using UnityEngine;

/// <summary>
/// 广告管理
/// </summary>
public class AdManager : Singleton<AdManager>
{
    //等级限制，2关以下不能播广告
    private readonly int OpenLevel = 2;

    /// <summary>
    /// Rewarded ads stamp this too, so a rewarded ad restarts the 360000-unit interstitial
    /// cooldown. It starts at 0.
    /// </summary>
    private long mLastShowAdTime;

    //插屏广告cd
    private readonly int InterstitialAdTime = 60 * 6000;
    
    //开屏广告cd
    private readonly int SplashAdTime = 30000;
    private readonly bool mSplashAdOpen = true;

    private long mLastSplashAd;

    private bool mAdShow = true;

    public bool AdShow
    {
        get
        {
            return this.mAdShow;
        }
        set { this.mAdShow = value; }
    }

    /// <summary>
    /// 激励视频广告
    /// </summary>
    /// <param name="callback"></param>
    public void ShowRewardedVideoAd(CallBack callback)
    {
        if (DebugTool.Instance.IsCloseAd)
        {
            if (callback != null)
                callback(AdState.Finish);
            return;
        }

        if (!CheckAdLevelLimit())
        {
            if (callback != null)
                callback(AdState.Finish);
            return;
        }
        mLastShowAdTime = TimeUtils.Now;
        // The callback reaches the SDK proxy unchecked here, and the proxy invokes it directly, so
        // a null callback is harmless only on the early-return paths.
        MySDKManager.GetInstance().ShowRewardVideoAd(callback);
    }

    /// <summary>
    /// 改自插屏广告
    /// </summary>
    /// <param name="callback"></param>
    public void ShowInterstitialAd(CallBack callback)
    {
        if (DebugTool.Instance.IsCloseAd)
        {
            if (callback != null)
                callback(AdState.Finish);
            return;
        }

        if (!CheckAdLevelLimit())
        {
            if (callback != null)
                callback(AdState.Finish);
            return;
        }

        // Inside the cooldown the callback gets Finish, as with the gates above.
        if (TimeUtils.Now - mLastShowAdTime < InterstitialAdTime)
        {
            if (callback != null)
                callback(AdState.Finish);
            return;
        }

        mLastShowAdTime = TimeUtils.Now;
        MySDKManager.GetInstance().ShowInterstitialAd(callback);
    }

    public void ShowSplashAd(CallBack callback)
    {
        if (DebugTool.Instance.IsCloseAd)
        {
            if (callback != null)
                callback(AdState.Finish);
            return;
        }

        if (!CheckAdLevelLimit())
        {
            if (callback != null)
                callback(AdState.Finish);
            return;
        }

        //开屏广告开关
        if (!mSplashAdOpen)
        {
            // The closed switch returns without invoking the callback.
            return;
        }

        // Inside the cooldown the callback gets Finish, as with the gates above.
        if (TimeUtils.Now - mLastSplashAd < SplashAdTime)
        {
            if (callback != null)
                callback(AdState.Finish);
            return;
        }

        // The splash ad has its own timestamp, so splash and interstitial ads never delay each
        // other. A second splash request 20000 units after the first is below 30000 and gets
        // Finish.
        mLastSplashAd = TimeUtils.Now;
        MySDKManager.GetInstance().ShowSplashAd(callback);
    }

    /// <summary>
    /// Returns false only while a save exists whose LastestLevel is below OpenLevel - 1, which is
    /// 1. LastestLevel 0 gives 0 &lt; 1 and blocks ads, and LastestLevel 1 passes. With no save
    /// data, ads are allowed.
    /// </summary>
    private bool CheckAdLevelLimit()
    {
        var storageData = StorageManager.Instance.GetStorageData();
        if (storageData != null && (storageData.LastestLevel < OpenLevel - 1))
        {
            return false;
        }

        return true;
    }
}
