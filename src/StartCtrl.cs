/*
 * Opens the start screen by asking UIManager to show the StartDialog layer.
 */
using ValroVo;
using ValroVo.UI;
using UnityEngine;

/// <summary>
/// 开始界面
/// </summary>
public class StartCtrl : Singleton<StartCtrl>
{
    public void OpenStartDialog()
    {
        Singleton<UIManager>.Instance.ShowLayer<StartDialog>(EUIName.StartDialog);
    }
}
