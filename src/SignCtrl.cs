/*
 * Opens the daily sign-in dialog by asking UIManager to show the SignDialog layer.
 */
using static AutoConfig;
using ValroVo;
using ValroVo.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 每日签到
/// </summary>
public class SignCtrl : Singleton<SignCtrl>
{
    public void OpenSignDialog()
    {
        Singleton<UIManager>.Instance.ShowLayer<SignDialog>(EUIName.SignDialog);
    }
}
