/*
 * Runs an ordered-tap minigame: four buttons show shuffled numbers and must be tapped in ascending
 * order, each correct tap hiding its button. A wrong tap reshuffles and restarts the count.
 * Finishing the sequence deals one point of damage through ReduceHp and schedules a delayed
 * reshuffle on the QteNumViewDelayShow timer, which RemoveFromStage cancels.
 */
using static AutoConfig;
using DG.Tweening;
using ValroVo;
using ValroVo.Audio;
using ValroVo.Timer;
using ValroVo.UI;
using ValroVo.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 按钮小游戏
/// </summary>
public class QteGameNumView : QteGameBaseView
{
    [SerializeField]
    private Transform sprSkull = null;

    [SerializeField]
    private Transform[] btnList = null;
        
    private int mClickIndex = 0;
        
    private int[] btnNums = {1, 2, 3, 4};

    protected override void OnDisplay()
    {
        base.OnDisplay();
        
        for (int i = 0; i < btnList.Length; ++i)
        {
            // Copies the loop counter so each listener keeps its own index instead of sharing the
            // loop variable.
            int index = i;
            btnList[i].GetComponent<Button>().onClick.AddListener(() => OnClickBtn(index));
        }
    }
    
    protected override void RemoveFromStage()
    {
        TimerManager.Clear(eTimerName.QteNumViewDelayShow, RefreshBtnNum);
    }

    protected override void OnTitleMoveComplete()
    {
        RefreshBtnNum(null);
    }

    protected override void SprSkullBeAttack()
    {
        UIUtils.ShakeImage(sprSkull);
    }

    private void OnClickBtn(int index)
    {
        Singleton<AudioManager>.Instance.PlaySound(ESoundName.ClickButton);
        
        // The count is incremented before the test, so the first tap must hit the button labelled
        // 1, the second the one labelled 2, and so on.
        if (++mClickIndex == btnNums[index])
        {
            btnList[index].gameObject.SetActive(false);
        }
        else
        {
            // Reshuffling resets mClickIndex to 0, so the completion check below cannot pass after
            // a wrong tap.
            RefreshBtnNum(null);
        }

        if (mClickIndex >= btnNums.Length)
        {
            // 所有按钮点击完毕 刷新按钮
            TimerManager.Once(eTimerName.QteNumViewDelayShow, 500, true, RefreshBtnNum);
            
            // 掉血
            ReduceHp(1);
        }
    }
    
    private void RefreshBtnNum(params object[] param)
    {
        mClickIndex = 0;
        
        GameUtils.Shuffle(ref btnNums);
        
        for (int i = 0; i < btnNums.Length && i < btnList.Length; ++i)
        {
            var btnTrans = btnList[i];

            UIUtils.SetButtonStr(btnTrans, btnNums[i].ToString());
            
            btnTrans.gameObject.SetActive(true);
        }
    }
}
