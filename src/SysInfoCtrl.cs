using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ValroVo;
using ValroVo.UI;
using UnityEngine;

/// <summary>
/// 系统信息控制器，“解锁，积分加倍”
/// </summary>
public class SysInfoCtrl : Singleton<SysInfoCtrl>
{
    // 队列
    private readonly Queue<string> mMsgQueue = new Queue<string>();
    // 外观
    private GameObject mInfoObj;
    
    // 生成信息 每帧时间
    private readonly int IntervalTime = 150;
    private long mLastTime;
    
    /// <desciption>
    /// Input       :none
    /// Return      :void
    /// other       :
    /// Description :SysInfo 初始化
    /// </desciption>
    public void OnStart()
    {
        // On failure mInfoObj stays null and later messages are consumed without display.
        if (!LoadHelper.LoadRes(Global.UIComponentDirPath, "SysInfoNormal", out mInfoObj))
        {
            Debug.LogErrorFormat("{0}:LoadRes SysInfoNormal Error!", GetType().Name);
        }
    }

    /// <description>
    /// Input       :realTime 现实时间
    /// Return      :void
    /// other       :
    /// Description :SysInfo 每帧更新
    /// </description>
    public void OnUpdate(long realTime)
    {
        // At most one toast every 150 ms. Three messages queued together appear at about 0, 150
        // and 300 ms. Since mLastTime starts at 0, the first call fires.
        if (mLastTime + IntervalTime > realTime) // 时间不到
        {
            return;
        }
        mLastTime = realTime;

        UpdateNormal();
    }

    // 信息入队
    public void AppendMsg(string msg)
    {
        mMsgQueue.Enqueue(msg);
    }

    /// <desciption>
    /// Input       :none
    /// Return      :void
    /// other       :
    /// Description :信息生成
    /// </desciption>
    private void UpdateNormal()
    {
        if (mMsgQueue.Count <= 0) return;
        
        // The message is dequeued even if the prefab failed to load, so it is dropped without
        // display.
        string msg = mMsgQueue.Dequeue();
        // 生成 外观
        if (mInfoObj)
        {
            GameObject go = Object.Instantiate(mInfoObj);
            Singleton<UIManager>.Instance.AddSysInfoObj(go.transform);
            SysInfoNormal normal = go.GetComponent<SysInfoNormal>();
            normal.SetMsg(msg);
        }
    }
}
