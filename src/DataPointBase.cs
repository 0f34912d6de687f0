using System;
using ValroVo;
using UnityEngine;

#region Base
/// <summary>
/// 基类，所有打点事件统一上传这些数据
/// </summary>
public class DataPointBase
{
    /// <summary>
    /// 版本
    /// </summary>
    public string version;
    /// <summary>
    /// 总金币
    /// 根据存储里的数据读取：魂晶
    /// </summary>
    public float money;
    //总钻石
    //根据存储里的数据读取：月晶
    public float key;
    /// <summary>
    /// 最近通关关卡编号
    /// LatestLevel
    /// </summary>
    public string maxLevelID;
    /// <summary>
    /// 最大回合数
    /// GameManager.CurrentWave
    /// </summary>
    public int maxRound;
    /// <summary>
    /// Every event type inherits this snapshot, so currency, latest level and wave are read when
    /// the event object is built, not when it is sent.
    /// </summary>
    protected DataPointBase()
    {
        version = Global.Version;
        var storageData = StorageManager.Instance.GetStorageData();
        if (storageData != null)
        {
            money = storageData.SoulCoin;
            key = storageData.MoonCoin;
            maxLevelID = storageData.LastestLevel.ToString();
            // The wave comes from GameManager and not from storage, yet it is only filled in when
            // storage data exists.
            maxRound = GameManager.Instance.CurrentWave;
        }
        else
        {
            // Without storage data every common field falls back to zero, with the level ID as the
            // string "0".
            money = 0;
            key = 0;
            maxLevelID = "0";
            maxRound = 0;
        }
        
        
    }
}
#endregion

#region 1. 进入场景 并停留5s

/// <summary>
/// The scene field carries an EType name as a string, set by DataPointCtrl.SendEnterSceneEvent.
/// </summary>
public class DPEnterScene : DataPointBase
{
    public enum EType
    {
        /// <summary>
        /// 初始化
        /// </summary>
        init,
        /// <summary>
        /// 进入游戏之后的加载界面
        /// </summary>
        afterLoading,
        /// <summary>
        /// 主界面-关卡底纹
        /// </summary>
        home1,
        /// <summary>
        /// 主界面-怪物底纹
        /// </summary>
        home2,
        /// <summary>
        /// 主界面-匕首底纹
        /// </summary>
        home3,
        /// <summary>
        /// 主界面-金币界面
        /// </summary>
        home4,
        /// <summary>
        /// 主界面-钻石界面
        /// </summary>
        home5,
        /// <summary>
        /// 主界面-匕首界面
        /// </summary>
        home6,
        /// <summary>
        /// 角色-主界面探索底纹
        /// </summary>
        hero1,
        /// <summary>
        /// 角色-主界面角色底纹
        /// </summary>
        hero2,
        /// <summary>
        /// 怪物-探索
        /// </summary>
        monster1,
        /// <summary>
        /// 怪物-主界面
        /// </summary>
        monster2,
        /// <summary>
        /// 特效-探索
        /// </summary>
        effect1,
        /// <summary>
        /// 特效-主界面
        /// </summary>
        effect2,
        /// <summary>
        /// 任务
        /// </summary>
        task,
        /// <summary>
        /// 活动
        /// </summary>
        daily,
        /// <summary>
        /// 设置
        /// </summary>
        setting,
        /// <summary>
        /// 战斗-开始界面
        /// </summary>
        gameStart,
        /// <summary>
        /// 战斗-胜利界面
        /// </summary>
        resultWin,
        /// <summary>
        /// 战斗-失败界面
        /// </summary>
        resultLose,
    }
    /// <summary>
    /// scene  enum
    /// </summary>
    public string scene;
}
#endregion

#region 2. 关卡开始和结束

public class DPLevel : DataPointBase
{

    /// <summary>
    /// Names of these members are sent as the op string, so renaming one changes the reported
    /// value.
    /// </summary>
    public enum EOPType
    {
        enter,
        success,
        fail,
        quit,
        refresh,
        rebirth,
        stop,
    }
    /// <summary>
    /// enter,
    /// success, 
    /// fail， 
    /// quit,退出
    /// refresh,
    /// rebirth, 复活
    /// stop,  暂停
    /// </summary>
    public string op;
   
    /// <summary>
    /// 持续时间
    /// </summary>
    public int duration;

    /// <summary>
    /// 当前关卡/项目号
    /// GameManager.Instance.CurrentLevel.ToString()
    /// </summary>
    public string levelID;
    /// <summary>
    /// 当前回合
    /// GameManager.Instance.CurrentWave
    /// </summary>
    public int round;
    /// <summary>
    /// 角色id
    /// </summary>
    public string acterName;
    /// <summary>
    /// 获得魂晶数量
    /// </summary>
    public float rewardMoney;
    /// <summary>
    /// 是否双倍领取,不播是fasle，播了是true
    /// </summary>
    public bool isDouble;
    /// <summary>
    /// 奖励的涂鸦匕首
    /// </summary>
    public float rewardStar;
    /// <summary>
    /// 总的拥有的涂鸦匕首数量
    /// </summary>
    public float star;
    /// <summary>
    /// 怪物Id
    /// </summary>
    public string monsterName;
}
#endregion

#region 3. 广告播放情况

public class DPRewardAD : DataPointBase
{
    /// <summary>
    /// Sent by name. click is the member that starts the duration timer in
    /// DataPointCtrl.SendRewardAdEvent.
    /// </summary>
    public enum EOPType
    {
        /// <summary>
        /// 发起请求
        /// </summary>
        click,
        /// <summary>
        /// 广告展示
        /// </summary>
        show,
        /// <summary>
        /// 观看广告，播放完成，奖励发放
        /// </summary>
        done,
        /// <summary>
        /// 退出
        /// </summary>
        cancel,
        /// <summary>
        /// 广告点击
        /// </summary>
        click_ad,
    }
    /// <summary>
    /// Sent by name as the scene string. Renaming a member changes the reported value.
    /// </summary>
    public enum ESceneType
    {
        /// <summary>
        /// 复活
        /// </summary>
        rebirth,
        /// <summary>
        /// 关卡准备界面
        /// </summary>
        start,
        /// <summary>
        /// 双倍领取
        /// </summary>
        resultDouble,
        /// <summary>
        /// 试用角色
        /// </summary>
        tryHero,
        /// <summary>
        /// 试用角色特效
        /// </summary>
        tryEffect,
    }

    
    /// <summary>
    /// 可选值
    /// rebirth：复活
    /// start:关卡开始界面
    /// resultDouble：结算界面双倍奖励
    /// tryHero: 试用角色
    /// tryEffect: 试用角色特效
    /// </summary>
    public string scene;
    /// <summary>
    /// click:发起请求
    /// show：广告展示
    /// done：观看完成
    /// cancel：退出
    /// click_ad：广告点击
    /// </summary>
    public string op;

    /// <summary>
    /// 请求失败的原因
    /// </summary>
    public string status;

    /// <summary>
    /// Whole seconds since the last click event. It is zero on the click event itself.
    /// </summary>
    public int duration;

    /// <summary>
    /// 关卡编号
    /// </summary>
    public string levelID;
}
#endregion

#region 4. 插屏广告打点

public class DPInterstitialAD : DataPointBase
{
    /// <summary>
    /// Sent by name as the op string. Renaming a member changes the reported value.
    /// </summary>
    public enum EOPType
    {
        /// <summary>
        /// 发起请求
        /// </summary>
        request,
        /// <summary>
        /// 广告展示
        /// </summary>
        show,
        /// <summary>
        /// 广告点击
        /// </summary>
        click,
        /// <summary>
        /// 广告 * 略过（结算页成功播出广告）
        /// </summary>
        skip,
    }
    /// <summary>
    /// request:发起请求
    /// show：广告展示
    /// click：点击
    /// skip：退出
    /// </summary>
    public string op;
    /// <summary>
    /// Sent by name as the scene string.
    /// </summary>
    public enum ESceneType
    {
        /// <summary>
        /// 通关返回
        /// </summary>
        pass,
        /// <summary>
        /// 死亡返回
        /// </summary>
        dead,
    }
    /// <summary>
    /// 可选值pass：通关返回    dead：死亡返回
    /// </summary>
    public string scene;
    /// <summary>
    /// 如果op==request的话，status填写请求的结果
    /// </summary>
    public string status;
    /// <summary>
    /// 当前关卡编号
    /// </summary>
    public string levelID;
}
#endregion

#region 5. 开屏广告打点

public class DPSplashAD : DataPointBase
{
    /// <summary>
    /// Sent by name as the op string.
    /// </summary>
    public enum EOPType
    {
        /// <summary>
        /// 发起请求
        /// </summary>
        request,
        /// <summary>
        /// 广告展示
        /// </summary>
        show,
        /// <summary>
        /// 广告点击
        /// </summary>
        click,
        /// <summary>
        /// 广告 * 略过（结算页成功播出广告）
        /// </summary>
        skip,
    }
    /// <summary>
    ///  cold:冷启动    hot:热启动
    ///  显示开屏广告的时机
    /// </summary>
    public string scene;
    /// <summary>
    /// request:发起请求
    /// show：广告展示
    /// click：点击
    /// skip：退出
    /// </summary>
    public string op;
    /// <summary>
    /// Sent by name as the scene string.
    /// </summary>
    public enum ESceneType
    {
        /// <summary>
        /// 冷启
        /// </summary>
        cold,
        /// <summary>
        /// 热启
        /// </summary>
        hot,
    }
    /// <summary>
    /// 如果op==request,status填写请求的结果
    /// </summary>
    public string status;
}
#endregion

#region 6. 引导完成所需时间

/// <summary>
/// Only sent while GuideComplete is false, or when no storage data exists.
/// </summary>
public class DPGuide : DataPointBase
{
    /// <summary>
    /// 新手引导过程
    /// 可选值：home（引导回到主界面）、map（引导地图）、mosters（怪物）、round（回合）、goldTime（时间投放）、goldDoor（金币门）、shop（商店）、pickMoster（拿取怪物，结束引导）
    /// 1=home   2=map    3=round    4=mosters   5=goldTime
    /// 6=shop  7=goldDoor    8=pickMoster
    /// </summary>
    public string step;
}
#endregion

#region 7. 英雄购买成功数量

/// <summary>
/// The name is a free string passed by the caller and is not checked against any enum.
/// </summary>
public class DPHero : DataPointBase
{
    /// <summary>
    /// 哪个角色，枚举NameHelper.EActor
    /// </summary>
    public string name;

    public float costMoney;

    public float costStar;
    
}
#endregion

#region 8. 特效购买成功数量

/// <summary>
/// The name is a free string passed by the caller and is not checked against any enum.
/// </summary>
public class DPEffect : DataPointBase
{
    /// <summary>
    /// 哪个匕首，枚举NameHelper.EEffect
    /// </summary>
    public string name;

    public float costMoney;

    public float costStar;
}
#endregion

#region 9. 活动参与情况

public class DPTask : DataPointBase
{
    /// <summary>
    /// achievement is 1 and daily follows as 2. The event sends the member name, not the number.
    /// </summary>
    public enum EType
    {
        /// <summary>
        /// Explicit 1 so that daily becomes 2, matching the 1/2 in the type field's doc.
        /// </summary>
        achievement = 1,
        daily,
    }

    /// <summary>
    /// 1成就  2每日任务
    /// </summary>
    public string type;
    /// <summary>
    /// 任务id
    /// </summary>
    public string id;
    /// <summary>
    /// 领取、完成、
    /// 可选值
    ///  AchievementRefresh 成就七天刷新 
    ///  AsAchieveToComplete 成就完成 
    ///  AsAchieveToReceive 成就已领取 
    ///  ToTaskComplete 任务完成 
    ///  ToTaskReceive 任务已领取`
    /// </summary>
    public string status;
}
#endregion
