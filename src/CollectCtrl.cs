/*
 * Keeps the player's collection in persistent storage: owned roles, monsters and effects, the
 * selected role, hit effect and aura effect, and time-limited trial roles. Every property reads
 * StorageManager's storage data on each access and does not cache it. Each write sets DataChange
 * so that StorageManager knows the data has changed. Setters that change something visible refresh
 * the collect dialog if one has been opened. The class also opens the collect dialog with a chosen
 * tab type, and popup dialogs for a given config id.
 */
using System.Collections.Generic;
using DG.Tweening;
using ValroVo;
using ValroVo.UI;
using ValroVo.SceneObj;
using ValroVo.Audio;
using ValroVo.Timer;
using UnityEngine;
using UnityEngine.UI;
using ValroVo.Utils;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class CollectCtrl : Singleton<CollectCtrl>
{
    private ECollectType mCollectType;

    public ECollectType CollectType
    {
        get { return mCollectType; }
    }

    #region Dialog
    private CollectDialog mCollectDialog;

    public void OpenCollectDialog(ECollectType type = ECollectType.Role)
    {
        // The type is stored before ShowLayer, so CollectType already holds the new value while
        // the dialog is being shown.
        mCollectType = type;
        mCollectDialog = UIManager.Instance.ShowLayer<CollectDialog>(EUIName.CollectDialog);
    }

    public void CloseCollectDialog()
    {
        UIManager.Instance.CloseLayer(EUIName.CollectDialog);
    }
    public void SetCollectType(ECollectType type)
    {
        mCollectType = type;
    }
    #endregion

    #region PopupDialog
    private PopupDialog mPopupDialog;

    public void OpenPopupDialog(EPopupType popupType, int id)
    {
        // Type and config id are set on the dialog after ShowLayer returns.
        mPopupDialog = UIManager.Instance.ShowLayer<PopupDialog>(EUIName.PopupDialog);
        mPopupDialog.SetPopupType(popupType);
        mPopupDialog.SetConfigId(id);
    }
    #endregion
    #region 角色
    public List<int> CollectRoleInfos
    {
        get
        {
            // Returns the stored list itself, so adding to it changes the saved data directly.
            return StorageManager.Instance.GetStorageData().CollectRoleInfos;
        }
    }
    public int CurrentRoleId
    {
        get
        {
            return StorageManager.Instance.GetStorageData().CurrentRoleId;
        }
        private set
        {
            StorageManager.Instance.GetStorageData().CurrentRoleId = value;
            StorageManager.Instance.DataChange = true;
        }
    }

    public void SetCurrentRoleId(int id)
    {
        CurrentRoleId = id;
        // Choosing a role clears any active trial role, so the chosen role takes over from the
        // trial.
        if(TrialRoleId != 0)
        {
            ResetTrialRoleId();
        }
        if (mCollectDialog)
        {
            mCollectDialog.UpdateDialog();
        }
    }

    public void AddRole(int id)
    {
        // Duplicates are ignored. DataChange is set anyway, even if nothing changed.
        if (!CollectRoleInfos.Contains(id))
        {
            CollectRoleInfos.Add(id);
        }
        StorageData mStorageData = StorageManager.Instance.GetStorageData();
        // Owning a role ends its trial: the trial end time is removed, and the current trial id is
        // cleared if it points to this role.
        if (mStorageData.TrialRoleSkins.ContainsKey(id))
        {
            mStorageData.TrialRoleSkins.Remove(id);
        }
        if(mStorageData.CurrentTrialRoleId == id)
        {
            mStorageData.CurrentTrialRoleId = 0;
        }
        StorageManager.Instance.DataChange = true;
        if (mCollectDialog)
        {
            mCollectDialog.UpdateDialog();
        }
    }

    public bool HasRoleSkin(int id)
    {
        return CollectRoleInfos.Contains(id);
    }

    #endregion
    #region 怪物

    public List<int> CollectMonsterInfos
    {
        get
        {
            return StorageManager.Instance.GetStorageData().CollectMonsterInfos;
        }
    }

    public void AddMonster(int id)
    {
        // Unlike AddRole and AddEffect, DataChange is set only when the monster is new.
        if (!CollectMonsterInfos.Contains(id))
        {
            CollectMonsterInfos.Add(id);
            StorageManager.Instance.DataChange = true;
        }
    }
    #endregion

    #region 光效
    public List<int> CollectEffectInfos
    {
        get
        {
            return StorageManager.Instance.GetStorageData().CollectEffectInfos;
        }
    }
    #region 击中
    public int CurrentHitEffect
    {
        get
        {
            return StorageManager.Instance.GetStorageData().CurrentHitEffect;
        }
        set
        {
            StorageManager.Instance.GetStorageData().CurrentHitEffect = value;
            StorageManager.Instance.DataChange = true;
        }
    }
    #endregion
    #region 光环
    public int CurrentAuraEffect
    {
        get
        {
            return StorageManager.Instance.GetStorageData().CurrentAuraEffect;
        }
        set
        {
            StorageManager.Instance.GetStorageData().CurrentAuraEffect = value;
            StorageManager.Instance.DataChange = true;
        }
    }
    #endregion

    public void SetCurrentHitEffect(int id)
    {
        CurrentHitEffect = id;
        if (mCollectDialog)
        {
            mCollectDialog.UpdateDialog();
        }
    }

    public void SetCurrentAuraEffect(int id)
    {
        CurrentAuraEffect = id;
        if (mCollectDialog)
        {
            mCollectDialog.UpdateDialog();
        }
    }
    public void AddEffect(int id)
    {
        if (!CollectEffectInfos.Contains(id))
        {
            CollectEffectInfos.Add(id);
        }
        StorageManager.Instance.DataChange = true;
        if (mCollectDialog)
        {
            mCollectDialog.UpdateDialog();
        }
    }

    #endregion

    #region 试用
    /// <summary>
    /// 24 × 60 × 60 × 1000 = 86,400,000, one day counted in milliseconds. It is added to
    /// TimeUtils.Now to give the trial end time.
    /// </summary>
    private readonly uint TrialTime = 24 * 60 * 60 * 1000;
    /// <summary>
    /// 当前角色限时试用ID
    /// </summary>
    public int TrialRoleId
    {
        get
        {
            return StorageManager.Instance.GetStorageData().CurrentTrialRoleId;
        }
    }
    /// <summary>
    /// 设置限时试用角色Id直接覆盖之前的
    /// </summary>
    /// <param name="id"></param>
    public void SetTrialRoleId(int id)
    {
        StorageData mStorageData = StorageManager.Instance.GetStorageData();
        // A trial that is still running keeps its end time, so selecting it again does not extend
        // it. An expired trial restarts for a full day from now. For example, with Now = 1,000 and
        // a stored end of 500, the new end is 86,401,000.
        if (mStorageData.TrialRoleSkins.TryGetValue(id, out long time))
        {
            if (time < TimeUtils.Now)
            {
                mStorageData.TrialRoleSkins[id] = TimeUtils.Now + TrialTime;
            }
        }
        else
        {
            mStorageData.TrialRoleSkins.Add(id, TimeUtils.Now + TrialTime);
        }
        // Any earlier trial role is replaced, but its stored end time stays in TrialRoleSkins.
        mStorageData.CurrentTrialRoleId = id;
        StorageManager.Instance.DataChange = true;
        if (mCollectDialog)
        {
            mCollectDialog.UpdateDialog();
        }
    }

    public void ResetTrialRoleId()
    {
        StorageManager.Instance.GetStorageData().CurrentTrialRoleId = 0;
        StorageManager.Instance.DataChange = true;
    }

    /// <summary>
    /// Returns the stored end time, even if it has already passed, or 0 when the role has no trial
    /// record.
    /// </summary>
    public long GetTrialRoleSkinEndTime(int id)
    {
        StorageData mStorageData = StorageManager.Instance.GetStorageData();
        if (mStorageData.TrialRoleSkins.TryGetValue(id, out long time))
        {
            return time;
        }
        return 0;
    }

    #endregion
}
