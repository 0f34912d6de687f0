/*
 * Pre-level dialog that shows the level number, lays out a monster portrait from a per-level JSON
 * file, and picks which start buttons to show from the player's shield. The ad button plays a
 * rewarded video; a finished video grants a shield and refreshes the buttons. Each click and ad
 * outcome is reported as a data point.
 */
using System.Collections.Generic;
using ValroVo;
using ValroVo.Timer;
using ValroVo.UI;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 关卡前页面
/// </summary>
public class StartDialog : DialogBase
{
    /// <summary> 关卡等级 </summary>
    [SerializeField] private Text textLevel;
    
    /// <summary> 怪物肖像图 </summary>
    [SerializeField] private Transform monsterPortrait;
    
    /// <summary> 看广告点击按钮 </summary>
    [SerializeField] private Button btnAd;
    /// <summary> 开始按钮 </summary>
    [SerializeField] private Button btnStart;
    /// <summary> 开始按钮 灰色 </summary>
    [SerializeField] private Button btnStartGray;

    /// <summary>
    /// Fills the level text, button states and portrait before sending the game-start data point.
    /// </summary>
    protected override void InitUI()
    {
        UpdateLevelInfo();
        UpdateBtnStyle();
        UpdateMonsterPortrait();
        
        /// 关卡开始数据点
        Singleton<DataPointCtrl>.Instance.SendEnterSceneEvent(DPEnterScene.EType.gameStart);
    }

    /// <summary>
    /// Both start buttons lead to the same state change; they differ only in how they look.
    /// </summary>
    protected override void InitEvent()
    {
        btnAd.onClick.AddListener(OnClickBtnAd);
        btnStart.onClick.AddListener(OnClickBtnStart);
        btnStartGray.onClick.AddListener(OnClickBtnStartGray);
    }

    protected override void OnDisplay()
    {
        
    }

    protected override void RemoveFromStage()
    {
        
    }

    protected override void OnUpdate()
    {
        
    }
    
    #region Logic

    /// <summary>
    /// 点击广告按钮
    /// </summary>
    private void OnClickBtnAd()
    {
        Singleton<AdManager>.Instance.ShowRewardedVideoAd(AdCallback);
        
        /// 激励广告数据点
        Singleton<DataPointCtrl>.Instance.SendRewardAdEvent(DPRewardAD.ESceneType.start, DPRewardAD.EOPType.click, "1");
    }
    /// <summary>
    /// 点击开始按钮
    /// </summary>
    private void OnClickBtnStart()
    {
        Singleton<Gameloop>.Instance.ToGamePlayingState();
    }
    /// <summary>
    /// 点击开始按钮
    /// </summary>
    private void OnClickBtnStartGray()
    {
        Singleton<Gameloop>.Instance.ToGamePlayingState();
    }
    
    /// <summary>
    /// 更新 关卡信息
    /// </summary>
    private void UpdateLevelInfo()
    {
        // CurrentLevel counts from zero, so level 0 is shown as 第1关.
        textLevel.text = $"第{Singleton<GameManager>.Instance.CurrentLevel + 1}关";
    }

    /// <summary>
    /// 更新按钮样式
    /// </summary>
    private void UpdateBtnStyle()
    {
        // With a shield, only the normal start button shows; without one, the gray start button
        // and the ad button show instead.
        bool shield = Singleton<GameManager>.Instance.ShieldValue;
        btnStart.gameObject.SetActive(shield);
        btnStartGray.gameObject.SetActive(!shield);
        btnAd.gameObject.SetActive(!shield);
    }
    
    /// <summary>
    /// 更新怪物肖像图
    /// </summary>
    private void UpdateMonsterPortrait()
    {
        /// 当前关卡
        int currLevel = Singleton<GameManager>.Instance.CurrentLevel;

        TextAsset ta;
        /// load json
        if (!LoadHelper.LoadRes(Global.JsonMonsterPortraitDirPath, $"MonsterPortrait{currLevel}", out ta)) return;
        
        /// 解析 json
        List<NodeInfo> prots = JsonConvert.DeserializeObject<List<NodeInfo>>(ta.text);
        // Each entry names a sprite and gives its size, local position and scale under
        // monsterPortrait.
        foreach (NodeInfo prot in prots)
        {
            GameObject go = new GameObject {name = prot.imgName};
            Sprite sp;
            if (LoadHelper.LoadRes(Global.IconMonsterPortraitDirPath, prot.imgName, out sp))
            {
                // Adding an Image also adds a RectTransform, which is why GetComponent below finds
                // one to size.
                var image = go.AddComponent<Image>();
                image.sprite = sp;
            
                var rt = go.GetComponent<RectTransform>();
                rt.sizeDelta = prot.size;
            
                go.transform.SetParent(monsterPortrait, false);
                go.transform.localPosition = prot.position;
                go.transform.localScale = prot.scale;
            }
            else
            {
                // Without its sprite, the temporary object is destroyed so that no empty object
                // stays in the scene.
                Destroy(go);
            }
        }
    }
    
    /// <description>
    /// Input       :state 回调 err 其他参数
    /// Return      :void
    /// other       :
    /// Description :广告结果回调
    /// </description>
    private void AdCallback(AdState state, params string[] err)
    {
        switch (state)
        {
            case AdState.Finish: // 回调成功
                // The shield is granted first, so UpdateBtnStyle then hides the ad and gray
                // buttons and shows the normal start button.
                Singleton<GameManager>.Instance.AddShield();
                UpdateBtnStyle();
                
                /// 激励广告数据点
                Singleton<DataPointCtrl>.Instance.SendRewardAdEvent(DPRewardAD.ESceneType.start, DPRewardAD.EOPType.done, "0");
                break;
            case AdState.Skip:
            case AdState.Close:
                /// 激励广告数据点
                Singleton<DataPointCtrl>.Instance.SendRewardAdEvent(DPRewardAD.ESceneType.start, DPRewardAD.EOPType.cancel, err[0]);
                break;
            case AdState.Error:
                // 提示
                Singleton<SysInfoCtrl>.Instance.AppendMsg("广告准备中，请稍后再试");
                
                /// 激励广告数据点
                Singleton<DataPointCtrl>.Instance.SendRewardAdEvent(DPRewardAD.ESceneType.start, DPRewardAD.EOPType.cancel, err[0]);
                break;
            case AdState.Click:
                /// 激励广告数据点
                Singleton<DataPointCtrl>.Instance.SendRewardAdEvent(DPRewardAD.ESceneType.start, DPRewardAD.EOPType.click_ad, "0");
                break;
            case AdState.Show:
                /// 激励广告数据点
                Singleton<DataPointCtrl>.Instance.SendRewardAdEvent(DPRewardAD.ESceneType.start, DPRewardAD.EOPType.show, "0");
                
                // AdShow is set only when the Show state arrives.
                Singleton<AdManager>.Instance.AdShow = true;
                break;
        }
    }

    #endregion
}
