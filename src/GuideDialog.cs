/*
 * Shows the guide line for the current guide type, taken from a JSON list whose index is the
 * GuideType value, and closes itself on a repeating countdown timer. On removal it clears the
 * timer and returns control to GuideCtrl: DoorClose for Level1, LevelSelectResume for LevelSelect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ValroVo.UI;
using ValroVo.Timer;
using Newtonsoft.Json;

public class GuideDialog : DialogBase
{
    [SerializeField] private Text textName = null;
    [SerializeField] private Text textTalk = null;

    private List<GuideInfo> mGuideInfos;
    private uint mCloseTime = 2;

    protected override void InitUI()
    {
        if (!ValroVo.LoadHelper.LoadRes<TextAsset>(ValroVo.Global.JsonOtherInfoDirPath, "GuideInfo", out TextAsset _asset))
        {
            return;
        }
        mGuideInfos = JsonConvert.DeserializeObject<List<GuideInfo>>(_asset.text);
        int _index = (int)GuideCtrl.Instance.GuideType;
        // A missing asset or an index outside the list returns before the timer starts, so the
        // dialog stays open until closed elsewhere.
        if (_index < 0 || _index >= mGuideInfos.Count)
        {
            return;
        }

        textName.text = mGuideInfos[_index].headName;
        textTalk.text = mGuideInfos[_index].text;

        if (mCloseTime > 0)
        {
            TimerManager.Loop(eTimerName.GuideDialogClose, 1000, OnTurnOffCountdown, null, true, false);
        }
    }

    protected override void InitEvent()
    {
    }

    protected override void OnDisplay()
    {
    }

    protected override void RemoveFromStage()
    {
        TimerManager.Clear(eTimerName.GuideDialogClose, OnTurnOffCountdown);
        switch(GuideCtrl.Instance.GuideType)
        {
            case EGuideType.Level1:
                GuideCtrl.Instance.DoorClose();
                break;
            case EGuideType.LevelSelect:
                GuideCtrl.Instance.LevelSelectResume();
                break;
        }
    }

    protected override void OnUpdate()
    {
    }

    private void OnTurnOffCountdown(object[] param)
    {
        // With mCloseTime 2, the first two ticks lower it to 1 then 0, and the third tick sees 0
        // and calls Close.
        if(mCloseTime <= 0)
        {
            Close();
        }
        mCloseTime -= 1;
    }
}
