/*
 * A debug panel that edits game state directly. Two input fields add or subtract soul and moon
 * currency through MoneyCtrl, and a third sets the GameManager's pause move time. Two toggle
 * buttons flip the latest level between 44 and 0 and switch ads on or off through DebugTool.
 * InitEvent wires every button, and InitUI and each toggle call UpdateView so the toggle labels
 * match the current state.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ValroVo;
using ValroVo.UI;
using static AutoConfig;

public class DebugDialog : DialogBase
{
    #region UI
    
    [SerializeField]
    InputField inputSoul;

    [SerializeField]
    Button btnSoul;

    [SerializeField]
    InputField inputMoon;

    [SerializeField]
    Button btnMoon;

    [SerializeField]
    InputField inputFrame;

    [SerializeField]
    Button btnFrame;

    [SerializeField]
    Text textLevel;

    [SerializeField]
    Button btnLevel;

    [SerializeField]
    Text textAd;

    [SerializeField]
    Button btnAd;
    
    #endregion

    #region UnityFunc

    protected override void InitUI()
    {
        UpdateView();
    }

    protected override void InitEvent()
    {
        btnSoul.onClick.AddListener(OnClickBtnSoul);
        btnMoon.onClick.AddListener(OnClickBtnMoon);
        btnFrame.onClick.AddListener(OnClickBtnFrame);
        btnLevel.onClick.AddListener(OnClickBtnLevel);
        btnAd.onClick.AddListener(OnClickBtnAd);
    }

    protected override void OnDisplay()
    {
        
    }

    protected override void OnUpdate()
    {
        
    }

    protected override void RemoveFromStage()
    {
        
    }

    #endregion
    
    #region UIEvent

    void OnClickBtnSoul()
    {
        // float.Parse needs a number in the field. A positive value is added, a negative value is
        // reduced by its magnitude (-5 reduces by 5), and zero does nothing.
        float num = float.Parse(inputSoul.text);
        if (num > 0)
        {
            Singleton<MoneyCtrl>.Instance.AddSoul(num);
        }
        else if(num < 0)
        {
            Singleton<MoneyCtrl>.Instance.ReduceSoul(-num);
        }
    }

    void OnClickBtnMoon()
    {
        float num = float.Parse(inputMoon.text);
        if (num > 0)
        {
            Singleton<MoneyCtrl>.Instance.AddMoonCoin(num);
        }
        else if(num < 0)
        {
            Singleton<MoneyCtrl>.Instance.ReduceMoonCoin(-num);
        }
    }

    void OnClickBtnFrame()
    {
        // uint.Parse needs a non-negative whole number in the field.
        Singleton<GameManager>.Instance.ChangeGamePauseOnceMoveTime(uint.Parse(inputFrame.text));
    }

    void OnClickBtnLevel()
    {
        // Level 44 marks the all-open state. At 44 the level resets to 0; at any other value it
        // jumps to 44.
        if (Singleton<GameManager>.Instance.LastestLevel == 44)
        {
            Singleton<GameManager>.Instance.LastestLevel = 0;
        }
        else
        {
            Singleton<GameManager>.Instance.LastestLevel = 44;
        }
        UpdateView();
    }

    void OnClickBtnAd()
    {
        if (Singleton<DebugTool>.Instance.IsCloseAd)
        {
            Singleton<DebugTool>.Instance.OpenAd();
        }
        else
        {
            Singleton<DebugTool>.Instance.CloseAd();
        }
        
        UpdateView();
    }

    #endregion

    #region Actions

    public void UpdateView()
    {
        // Each label depends on the current level or ad state, so it must be refreshed after every
        // toggle.
        textLevel.text = Singleton<GameManager>.Instance.LastestLevel == 44 ? "重置所有关卡" : "开启所有关卡";
        textAd.text = Singleton<DebugTool>.Instance.IsCloseAd ? "开启广告" : "关闭广告";
    }

    #endregion
}
