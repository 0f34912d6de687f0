/*
 * Stores the monster id and then shows the find-monster dialog, which reads MonsterId back to
 * choose its picture. A close callback goes to the last dialog shown.
 */
using ValroVo;
using ValroVo.UI;
using UnityEngine.Events;

/// <summary>
/// 发现怪物管理者
/// 控制怪物发现弹窗状态
/// </summary>
public class FindMonsterCtrl : Singleton<FindMonsterCtrl>
{
    private FindMonsterDialog mDialog;
    private int mMonsterId;

    public int MonsterId { get { return mMonsterId; } }

    public void OpenFindMonsterDialog(int monsterId)
    {
        mMonsterId = monsterId;
        mDialog = UIManager.Instance.ShowLayer<FindMonsterDialog>(EUIName.FindMonsterDialog);
    }

    public void SetCloseCallback(UnityAction callback)
    {
        if(mDialog)
        {
            mDialog.SetCloseCallback(callback);
        }
    }
}
