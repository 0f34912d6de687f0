using UnityEngine;

/// <summary>
/// 全局委托定义
/// </summary>
public delegate void CallBack(AdState state, params string[] err);

public delegate void DragCallback(float y);

#region 全局定义数据
/// <summary>
/// Any UI prefab pivot offset has to be folded into position before this is read.
/// </summary>
public struct NodeInfo
{
    public string imgName;
    public Vector2 size;
    //如果UI节点是在另外单独的UIPrefab中创建并挂载，二位置需要偏移
    public Vector3 position;
    public Vector3 scale;
}

public struct LevelNodeInfo
{
    public string imgName;

    public bool isItem;
    public bool isShake;
    public Vector2 size;
    public Vector3 position;
    public Vector3 scale;
}

public struct AchieveStateInfo
{
    public int id;
    public int currentNum;
    public bool obtain;//是否已经领取
}

internal struct GuideInfo
{
    public string headName;
    public string text;
}

public enum ECollectType
{
    /// <summary>
    /// Invalid is -1 so Role starts at 0 and a zeroed field reads as Role.
    /// </summary>
    Invalid = -1,
    Role,
    Monster,
    Effect,
    Task,
}

public enum EGuideType
{
    Invalid = -1,
    Level1,
    LevelSelect,
}

public enum EEventId
{
    /// <summary>
    /// Pinned to 0, so each id equals its position; inserting a member shifts every later id.
    /// </summary>
    enterSceneEvent = 0, // 进入场景事件
    levelEvent,          // 玩法事件
    rewardAdEvent,       // 激励视频广告
    fullVideoAdEvent,    // 插屏视频广告
    openAdEvent,         // 开屏广告
    guideEvent,          // 新手引导
    heroEvent,           // 英雄相关事件
    effectEvent,         // 反弹相关
    taskEvent,           // 主线任务相关
};//埋点EventId

// 广告状态(跳过、关闭广告、播放完成、播放错误、点击广告)
public enum AdState
{
    /// <summary>
    /// Values are explicit; a new state takes 7 and Length must move up with it.
    /// </summary>
    Skip = 0,       //跳过
    Finish = 1,     //完成
    Close = 2,      //关闭
    Error = 3,      //错误
    Click = 4,      //点击

    Show = 5,       //展示
    Ready = 6,      //就绪

    Length = 7,     //枚举长度
}

public enum EPopupType
{
    Invalid = -1,
    Role,
    Monster,
    Effect,
}
#endregion

#region 火山SDK数据
 /// <summary>
 /// 广告类型 0:激励视频广告 1:开屏广告 2:插屏视频广告 3:banner广告
 /// </summary>
 internal enum VolcanoDataAdType
{
    /// <summary>
    /// videoAd is pinned to 0 so the numbers match the 0-3 list above.
    /// </summary>
    videoAd = 0,
    splashAd,
    fullScreenAd,
    bannerAd,
}
/// <summary>
/// 广告回调状态
/// </summary>
internal enum VolcanoDataResult
{
    UNCOMPLETED = 0,
    SUCCESS = 1,
    FAIL = 2
}

/// <summary>
///banner广告显示位置
/// </summary>
public enum BannerAdPosition
{
    Top,
    Bottom
}
#endregion
