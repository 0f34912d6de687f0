/*
 * Connects the game to a Java class on Android through Unity's AndroidJavaClass and
 * AndroidJavaProxy. The outgoing calls are analytics events, typed data records, and requests to
 * show rewarded, banner, splash or interstitial ads. Each creates a fresh AndroidJavaClass for
 * ANDROID_LOCATION and calls one of its static methods by name. Ad requests also wrap the caller's
 * CallBack in a MySDKManagerInterface proxy, which Java uses to report results; the proxy casts
 * the reported integer to AdState and invokes the wrapped callback. VolcanoDataType lists the
 * record names that SendVolcanoData accepts, and each record needs its own count of arguments.
 */
using System;
using UnityEngine;

/// <summary>
/// These strings are the keys for the switch in SendVolcanoData. The matched string is also passed
/// to sendDataToVolcano as its first argument.
/// </summary>
internal class VolcanoDataType
{

    /// <summary>
    /// 游戏信息
    /// </summary>
    public const string Game_Init_Info = "game_init_info";
    /// <summary>
    /// 等级变化
    /// </summary>
    public const string Level_Up = "level_up";
    /// <summary>
    /// 广告被点击 type，time，location
    /// </summary>
    public const string Ad_Click = "ad_click";
    /// <summary>
    /// 广告展示开始
    /// </summary>
    public const string Ad_Show = "ad_show";
    /// <summary>
    /// 广告展示结束
    /// </summary>
    public const string Ad_Show_End = "ad_show_end";

    /// <summary>
    /// 每局开始游戏
    /// </summary>
    public const string Start_Play = "start_play";
    /// <summary>
    /// 每局结束游戏
    /// </summary>
    public const string End_Play = "end_play";
    /// <summary>
    /// 获得虚拟货币
    /// </summary>
    public const string Get_Coins = "get_coins";
    /// <summary>
    /// 消耗虚拟货币
    /// </summary>
    public const string Cost_Coins = "cost_coins";
}

/// <summary>
/// Lazily created single instance holding the bridge state. Each call overwrites javaClass and
/// mCallBack, so they only reflect the most recent request.
/// </summary>
public class MySDKManager
{
    /// <summary>
    /// 数据统计类对象
    /// </summary>
    private static MySDKManager instance;
    /// <summary>
    /// 当前平台的SDK包的路径，路径有变需要在这里设置新路径
    /// </summary>
    private const string ANDROID_LOCATION = "com/jalledex/libtoponpangle/MySDKManager";
    
    // 这里target是Android平台
    // 获取Java类型，只能在主线程内
    private AndroidJavaClass javaClass;
    //---------------变量声明
    private MySDKManagerInterface mCallBack;
    
    
    private BannerAdPosition bannerAdPos = BannerAdPosition.Bottom;
    
    
    private const string DEFAULT_ERROR_MSG = "nothing";

    //自定义日志TAG
    public static string TAG = "Jalledex_TC";
    
    /// <summary>
    /// Creates the instance on first use; later calls return the same object.
    /// </summary>
    public static MySDKManager GetInstance()
    {
        if (instance == null)
        {
            instance = new MySDKManager();
        }

        return instance;
    }
    
    
    

    

    #region 供Cocos游戏自行调用的Java方法SendEventToUmengAndVolcano
    
    /// <summary>
    /// 供Cocos游戏自行调用的Java方法
    /// </summary>
    /// <param name="eventId"></param>
    /// <param name="eventValue"></param>
    public void SendEventToUmengAndVolcano(string eventId, string eventValue = null)
    {
        // A new AndroidJavaClass is made on each call and replaces the field. Unlike in
        // SendVolcanoData, nothing here catches exceptions from the Java call.
        javaClass = new AndroidJavaClass(ANDROID_LOCATION);
        // A null or empty eventValue selects the one-argument Java method; any other value is sent
        // with the id to sendEventObjectToUmengAndVolcano. Serialized JSON is never empty, so
        // every DataPointCtrl event takes the two-argument path.
        if (!string.IsNullOrEmpty(eventValue))
        {
            javaClass.CallStatic("sendEventObjectToUmengAndVolcano", eventId, eventValue);
        }
        else
        {
            javaClass.CallStatic("sendEventToUmengAndVolcano", eventId);
        }

        // TAG is joined to the message without a separator.
        Debug.Log(TAG + "Unity 请求上报数据到友盟和火山");
    }
    #endregion
    #region 供Cocos游戏自行调用的Java方法SendVolcanoData
    /// <summary>
    /// 供Cocos游戏自行调用的Java方法SendVolcanoData
    /// </summary>
    /// <param name="dataType"></param>
    /// <param name="args"></param>
    public void SendVolcanoData(string dataType, params string[] args)
    {
        try
        {
            // Spreads up to four args into param1 to param4; missing ones become null and any
            // beyond four are ignored. A null args array throws here and ends in the catch below.
            int length = args.Length; //主要是为了容灾方式：多传了变量
            string param1 = length > 0 ? args[0] : null;
            string param2 = length > 1 ? args[1] : null;
            string param3 = length > 2 ? args[2] : null;
            string param4 = length > 3 ? args[3] : null;

            // Every accepted record goes to this one Java static method, with dataType first and
            // then as many params as that record needs.
            string sendMethod = "sendDataToVolcano";
            switch (dataType)
            {
                // Needs param1 to param3 non-empty and sends exactly three; param4 only appears in
                // the log.
                case VolcanoDataType.Game_Init_Info:
                    if (!string.IsNullOrEmpty(param1) &&
                        !string.IsNullOrEmpty(param2) &&
                        !string.IsNullOrEmpty(param3))
                    {
                        //gameid、version、channel、meta、language
                        javaClass = new AndroidJavaClass(ANDROID_LOCATION);
                        javaClass.CallStatic(sendMethod, dataType, param1, param2, param3);
                        Debug.Log(TAG + "Unity 请求上报火山数据:Game_Init_Info" + param1 + param2 + param3 + param4);
                    }
                    else
                    {
                        Debug.Log(TAG + "Game_Init_Info  参数传入不符合要求");
                    }
                    
                    break;
                case VolcanoDataType.Level_Up:
                    // All four params are required. SendVolcanoData(Level_Up, "5", "100", "40")
                    // leaves param4 null, so nothing is sent and the rejection is logged.
                    if (!string.IsNullOrEmpty(param1) &&
                        !string.IsNullOrEmpty(param2) &&
                        !string.IsNullOrEmpty(param3) &&
                        !string.IsNullOrEmpty(param4))
                    {
                        //当前等级、需要经验、当前经验值、金币数
                        javaClass = new AndroidJavaClass(ANDROID_LOCATION);
                        javaClass.CallStatic(sendMethod, dataType, param1, param2, param3, param4);
                        Debug.Log(TAG + "Unity 请求上报火山数据:Level_Up"  + param1 + param2 + param3 + param4);
                    }
                    else
                    {
                        Debug.Log(TAG + "Level_Up  参数传入不符合要求");
                    }
                    break;
                // Click and show records share one check of three non-empty params; a fourth is
                // ignored.
                case 
                    VolcanoDataType.Ad_Click or
                    VolcanoDataType.Ad_Show:
                    if (!string.IsNullOrEmpty(param1) &&
                        !string.IsNullOrEmpty(param2) &&
                        !string.IsNullOrEmpty(param3))
                    {
                        //广告类型、时间、位置
                        javaClass = new AndroidJavaClass(ANDROID_LOCATION);
                        javaClass.CallStatic(sendMethod, dataType, param1, param2, param3);
                        Debug.Log(TAG + "Unity 请求上报火山数据:Ad_XXX" + param1 + param2 + param3 + param4);
                    }
                    else
                    {
                        Debug.Log(TAG + "Ad_XXX  参数传入不符合要求");
                    }
                    break;
                // The show-end record needs a fourth param, which the click and show records drop.
                case VolcanoDataType.Ad_Show_End:
                    if (!string.IsNullOrEmpty(param1) &&
                        !string.IsNullOrEmpty(param2) &&
                        !string.IsNullOrEmpty(param3) &&
                        !string.IsNullOrEmpty(param4))
                    {
                        //广告类型、时间、状态（成功与否）、位置
                        javaClass = new AndroidJavaClass(ANDROID_LOCATION);
                        javaClass.CallStatic(sendMethod, dataType, param1, param2, param3, param4);
                        Debug.Log(TAG + "Unity 请求上报火山数据:Ad_XXX" + param1 + param2 + param3 + param4);
                    }
                    else
                    {
                        Debug.Log(TAG + "Ad_XXX  参数传入不符合要求");
                    }
                    break;
                // Only param1 is checked and sent. This first log runs before the check, so it
                // also appears for rejected calls.
                case VolcanoDataType.Start_Play:
                    Debug.Log(TAG + "火山事件：Start_Play "+param1);
                    if (!string.IsNullOrEmpty(param1))
                    {
                        //关卡id
                        javaClass = new AndroidJavaClass(ANDROID_LOCATION);
                        javaClass.CallStatic(sendMethod, dataType, param1);
                        Debug.Log(TAG + "Unity 请求上报火山数据:Start_Play" + param1 + param2 + param3 + param4);
                    }
                    else
                    {
                        Debug.Log(TAG + "Start_Play  参数传入不符合要求");
                    }
                    break;
                case VolcanoDataType.End_Play:
                    if (!string.IsNullOrEmpty(param1) &&
                        !string.IsNullOrEmpty(param2) &&
                        !string.IsNullOrEmpty(param3))
                    {
                        //关卡id、关卡是否通过、关卡使用时长
                        javaClass = new AndroidJavaClass(ANDROID_LOCATION);
                        javaClass.CallStatic(sendMethod, dataType, param1, param2, param3);
                        Debug.Log(TAG + "Unity 请求上报火山数据:End_Play" + param1 + param2 + param3 + param4);
                    }
                    else
                    {
                        Debug.Log(TAG + "End_Play  参数传入不符合要求");
                    }
                    break;
                // Gain and cost records share one check of three non-empty params and are told
                // apart only by dataType.
                case VolcanoDataType.Get_Coins or VolcanoDataType.Cost_Coins:
                    if (!string.IsNullOrEmpty(param1) &&
                        !string.IsNullOrEmpty(param2) &&
                        !string.IsNullOrEmpty(param3))
                    {
                        //类别、数量（+？-），类型
                        javaClass = new AndroidJavaClass(ANDROID_LOCATION);
                        javaClass.CallStatic(sendMethod, dataType, param1, param2, param3);
                        Debug.Log(TAG + "Unity 请求上报火山数据:End_Play" + param1 + param2 + param3 + param4);
                    }
                    else
                    {
                        Debug.Log(TAG + "End_Play  参数传入不符合要求");
                    }
                    break;
                // Any dataType not among the constants, including null, is logged and dropped
                // without a Java call.
                default:
                    Debug.Log(TAG + "?????哪来的不合法的参数??????");
                    break;
            }

        }
        catch (Exception ex)
        {
            // Any exception inside the switch, whether from the args array or the Java call, is
            // logged as a warning and not rethrown.
            Debug.LogWarning(TAG + ex.Message);
        }
    }
    #endregion
    #region 调用激励视频的接口
    /// <summary>
    /// 调用激励视频的接口
    /// </summary>
    /// <param name="callback">回调客户端加载回调对象</param>
    public void ShowRewardVideoAd(CallBack callback)
    {
        // Replacing mCallBack does not change earlier proxies, because each proxy keeps the
        // callback it was built with.
        mCallBack = new MySDKManagerInterface(callback);
        Debug.Log(TAG + "Unity开始请求激励视频");
        javaClass = new AndroidJavaClass(ANDROID_LOCATION);
        // The proxy, not the raw delegate, is passed to Java, and results come back through it.
        javaClass.CallStatic("toShowRewardVideoAd", mCallBack);
    }
    #endregion
    /// <summary>
    /// 调用横幅广告的接口
    /// </summary>
    /// <param name="callBack"></param>
    /// <param name="position"></param>
    public void ShowBannerAd(CallBack callBack,BannerAdPosition position=BannerAdPosition.Bottom)
    {
        mCallBack = new MySDKManagerInterface(callBack);
        Debug.Log(TAG + "Unity开始请求Banner广告");
        javaClass = new AndroidJavaClass(ANDROID_LOCATION);
        // Any position other than Bottom selects toShowBannerAdTop.
        if(position==BannerAdPosition.Bottom)
            javaClass.CallStatic("toShowBannerAdBottom", mCallBack);
        else
            javaClass.CallStatic("toShowBannerAdTop", mCallBack);
    }
    /// <summary>
    /// 调用开屏广告的接口
    /// </summary>
    /// <param name="callBack"></param>
    public void ShowSplashAd(CallBack callBack)
    {
        mCallBack = new MySDKManagerInterface(callBack);
        Debug.Log(TAG + "Unity开始请求开屏广告");
        javaClass = new AndroidJavaClass(ANDROID_LOCATION);
        javaClass.CallStatic("toShowSplashAd", mCallBack);
    }
    /// <summary>
    /// 调用插屏广告的接口
    /// </summary>
    /// <param name="callBack"></param>
    public void ShowInterstitialAd(CallBack callBack)
    {
        mCallBack = new MySDKManagerInterface(callBack);
        Debug.Log(TAG + "Unity开始请求插屏广告");
        javaClass = new AndroidJavaClass(ANDROID_LOCATION);
        // The Java method names differ from the C# ones: an interstitial request calls
        // toShowFullScreenVideoAd.
        javaClass.CallStatic("toShowFullScreenVideoAd", mCallBack);
    }

    /// <summary>
    /// Android回调类型定义
    /// </summary>
    public class MySDKManagerInterface : AndroidJavaProxy
    {
        /// <summary>
        /// 回调类对象
        /// </summary>
        private CallBack callBack;

        /// <summary>
        /// 回调类构造
        /// </summary>
        /// <param name="call"></param>
        public MySDKManagerInterface(CallBack call) : base("com.jalledex.libtoponpangle.MySDKManagerInterface")
        {
            // The base constructor binds the proxy to the Java interface named in the string;
            // results from Java reach the private handlers below through it.
            callBack = call;
        }

        /// <summary>
        /// 回调到cocos激励视频的接口
        /// </summary>
        /// <param name="state">激励视频状态码</param>
        /// <param name="errorCode">错误码，错误时有，错误以外null</param>
        private void SendRewardVideoResultToCocos(int state, params string[] errorCode)
        {
            Debug.Log(TAG + "收到Android的回调：sendRewardVideoResultToCocos" + state);
            // The error text is handed on in every state (null when there is none). An empty
            // errorCode array throws at index 0, and a null callBack throws when invoked.
            if (state == (int)AdState.Error && errorCode != null && errorCode[0] != null)
            {
                // The integer from Java is cast to AdState without a range check, so any code is
                // passed on, even one AdState does not name.
                callBack((AdState) state, errorCode[0]);
            }
            else
            {
                callBack((AdState) state, errorCode);
            }

        }


        /// <summary>
        /// 回调到cocos插屏广告的接口
        /// </summary>
        /// <param name="state">广告状态码</param>
        /// <param name="errorCode">错误码，错误时有，错误以外null</param>
        private void SendFullVideoResultToCocos(int state, params string[] errorCode)
        {
            Debug.Log(TAG + "收到Android的回调：sendFullVideoResultToCocos" + state + errorCode);
            // Uses the same dispatch as the rewarded handler: an Error state with a non-null first
            // entry passes that single string, and every other case passes the whole array.
            if (state == (int)AdState.Error && errorCode != null && errorCode[0] != null)
            {
                callBack((AdState) state, errorCode[0]);
            }
            else
            {
                callBack((AdState) state, errorCode);
            }

        }

        /// <summary>
        /// 回调到cocos横幅广告的接口
        /// </summary>
        /// <param name="state">广告状态码</param>
        /// <param name="errorCode">错误码，错误时有，错误以外null</param>
        private void SendBannerResultToCocos(int state, params string[] errorCode)
        {
            Debug.Log(TAG + "收到Android的回调：sendBannerResultToCocos" + state + errorCode);
            // Banner results follow the same rule. Which request a result belongs to depends only
            // on the callback this proxy was built with.
            if (state == (int)AdState.Error && errorCode != null && errorCode[0] != null)
            {
                callBack((AdState) state, errorCode[0]);
            }
            else
            {
                callBack((AdState) state, errorCode);
            }

        }
        /// <summary>
        /// 回调到cocos开屏广告的接口
        /// </summary>
        /// <param name="state">广告状态码</param>
        /// <param name="errorCode">错误码，错误时有，错误以外null</param>
        private void SendSplashResultToCocos(int state, params string[] errorCode)
        {
            Debug.Log(TAG + "收到Android的回调：sendSplashResultToCocos" + state + errorCode);
            // Splash results follow the same rule, so a splash Error with text gives the callback
            // one string instead of the array.
            if (state == (int)AdState.Error && errorCode != null && errorCode[0] != null)
            {
                callBack((AdState) state, errorCode[0]);
            }
            else
            {
                callBack((AdState) state, errorCode);
            }

        }

    }
}
