/*
 * Shows the daily sign-in calendar and the player's moon coin balance. InitSignData fills one node
 * per configured day. It marks days before the stored SignDay as done and enables the claim button
 * only on the SignDay node. Claiming adds that day's moon coins, advances SignDay, records the
 * time and rebuilds the nodes. The balance text is refreshed on display and on each MoonCoinChange
 * event, whose binding is made in InitEvent and released in RemoveFromStage.
 */
using System;
using static AutoConfig;
using ValroVo;
using ValroVo.Audio;
using ValroVo.MEvent;
using ValroVo.SceneObj;
using ValroVo.UI;
using ValroVo.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 每日签到
/// </summary>
public class SignDialog : DialogBase
{
    [SerializeField]
    private Button btnClose = null;
    [SerializeField]
    private Transform sprMoonCoin = null;
    [SerializeField]
    private Text txtMoonCoinNum = null;

    [SerializeField]
    private Transform[] dayNodes = null;
    
    private EventObject mMoonCoinChangeEvent;

    protected override void InitUI()
    {
        InitSignData();
        
        // 数据埋点
        Singleton<DataPointCtrl>.Instance.SendEnterSceneEvent(DPEnterScene.EType.daily);
    }

    protected override void InitEvent()
    {
        btnClose.onClick.AddListener(OnClickBtnClose);
        
        mMoonCoinChangeEvent = Singleton<EventManager>.Instance.Bind(eEventType.MoonCoinChange, OnMoonCoinChange);
    }

    protected override void OnDisplay()
    {
        UpdateView();
    }

    protected override void RemoveFromStage()
    {
        Singleton<EventManager>.Instance.UnBind(mMoonCoinChangeEvent);
    }

    protected override void OnUpdate()
    {
    }
    
    private void OnClickBtnClose()
    {
        Close();
    }

    private void InitSignData()
    {
        foreach (var kv in Singleton<ConfigManager>.Instance.GetConfig().o_config_sign_map)
        {
            var i = kv.Key;
            var config = kv.Value;
            
            // Config keys are used as node indices, and keys with no matching node are skipped.
            if (i < 0 || i >= dayNodes.Length) continue;

            var dayNode = dayNodes[i];
            
            var bg1 = dayNode.Find("itemBg");
            var bg2 = dayNode.Find("todayBg");
            var day = dayNode.Find("day");
            var count = dayNode.Find("count");
            var mask = dayNode.Find("mask");
            var reward = dayNode.Find("reward");

            var data = Singleton<StorageManager>.Instance.GetStorageData();

            // Example with SignDay 2: nodes 0 and 1 show the mask, node 2 shows the today
            // background and is clickable, and later nodes show the normal background.
            bg2.gameObject.SetActive(i == data.SignDay);
            bg1.gameObject.SetActive(i != data.SignDay);
            mask.gameObject.SetActive(i < data.SignDay);
            
            day.GetComponent<Text>().text = config.name;
            count.GetComponent<Text>().text = $"X{config.moonCoin}";

            var btn = reward.GetComponent<Button>();
            btn.interactable = (i == data.SignDay);
            // InitSignData reruns after each claim, so old listeners are removed to keep one
            // handler per button.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() =>
            {
                // Only one claim is allowed per day: after a claim the rebuild enables the next
                // node, but this timestamp check blocks it until another day.
                if (TimeUtils.IsToday(data.SignTimeStamp))
                {
                    Debug.LogFormat("{0}:InitSignData. 今日已签到", this.GetType().Name);
                    return;
                }

                Singleton<MoneyCtrl>.Instance.AddMoonCoin(config.moonCoin, true);
                // 创建互动任务完成埋点事件
                Singleton<DataPointCtrl>.Instance.SendTaskEvent(DPTask.EType.daily, data.SignDay.ToString(), "1");

                ++data.SignDay;
                data.SignTimeStamp = TimeUtils.Now;
                Singleton<StorageManager>.Instance.DataChange = true;
                
                // Rebuilding moves the mask and the active button to the new SignDay.
                InitSignData();

                Singleton<AudioManager>.Instance.PlaySound(ESoundName.SoulCoin);
                
                // 月亮币特效
                var effectCoin = Enum.GetName(typeof(EEffectName), EEffectName.MoonCoin);
                // The coin effect plays only if the MoonCoin screen effect loads. It is placed at
                // the day node and flies to the moon coin icon.
                if (LoadHelper.LoadRes(Global.EffectScreenDirPath, effectCoin, out GameObject obj))
                {
                    var effect = Instantiate(obj);
                    effect.transform.SetParent(transform);
                    effect.transform.localPosition = dayNode.localPosition;
                    effect.GetComponent<EffectCommonCoin>().SetPoints(dayNode.localPosition, sprMoonCoin.localPosition);
                }
            });
        }
    }
    
    private void OnMoonCoinChange(params object[] args)
    {
        UpdateView();
    }

    private void UpdateView()
    {
        txtMoonCoinNum.text = Singleton<MoneyCtrl>.Instance.MoonCoin.ToString();
    }
}
