using DG.Tweening;
using ValroVo;
using ValroVo.Audio;
using ValroVo.SceneObj;
using ValroVo.UI;
using ValroVo.Utils;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// QTE动画 脸上命令界面View 父界面
/// </summary>
public abstract class QteGameBaseView : ViewBase
{
    [SerializeField]
    protected Transform sprTitle;//标题图片

    [SerializeField]
    protected Transform gameFrame;//游戏界面父物体

    [SerializeField]
    protected Transform sprMask;//倒计时遮罩计

    [SerializeField]
    protected bool needBlood = true;//是否需要血量条

    [SerializeField]
    protected Transform bloodFrame;//血量父物体计

    [SerializeField]
    protected Transform sliderHp;//血量条

    [SerializeField]
    protected SceneEffect effectSkull;//受降效果

    /// <summary>
    /// With a 15 ms tick, 20000 ms allows about 1333 ticks before the game is lost.
    /// </summary>
    private readonly uint GameTimeFrame = 20000;//总时间计 毫秒

    private readonly uint RefreshFrame = 15;//Timer间隔

    private readonly int MaxHp = 5;//骷髅血量上限

    protected uint mCountdownFrame;//当前倒计时剩余时间 毫秒

    protected int mHp; //骷髅当前生命值

    protected override void InitUI()
    {
        //点击游戏标题，游戏开始
        sprTitle.GetComponent<Button>().onClick.AddListener(OnClickSprTitle);

        // With needBlood off, mHp is never set, and ChangeHp and ReduceHp return at once, so the
        // game can only end through the countdown or a subclass calling GameSuccess.
        if (needBlood)
        {
            //初始血量为最大血量
            mHp = MaxHp;

            sliderHp.GetComponent<Slider>().value = (mHp * 1f) / MaxHp;

        }

        // If the title is not tapped, the game starts on its own after 1000 ms; OnClickSprTitle
        // removes its own listener and clears this timer, so the title start runs once.
        ValroVo.Timer.TimerManager.Once(ValroVo.Timer.eTimerName.QteSprTitleUp, 1000, true, (a) => { OnClickSprTitle(); });

    }

    protected override void InitEvent()
    {
        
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

    protected virtual void SprSkullBeAttack()
    {
        
    }

    protected abstract void OnTitleMoveComplete();

    /// <summary>
    /// 游戏倒计时计时函数
    /// </summary>
    protected void OnQteGameCountdown(params object[] param)
    {
        // GameFail is called when no more than one tick remains, and the countdown ends there.
        if (mCountdownFrame <= RefreshFrame)
        {
            //游戏失败
            GameFail();
            return;
        }

        mCountdownFrame -= RefreshFrame;

        // The mask fill shows the time left; for example, 10000 of 20000 ms gives 0.5.
        sprMask.GetComponent<Image>().fillAmount = (mCountdownFrame * 1f) / GameTimeFrame;

    }

    /// <summary>
    /// 改变血量条显示
    /// </summary>
    /// <param name="hp">当前骷髅血量</param>
    /// <param name="maxHp">最大生命值</param>
    protected void ChangeHp(float hp, float maxHp)
    {
        if (false == needBlood)
        {
            return;
        }

        float value = 1;
        // A zero maximum shows a full bar instead of dividing by zero.
        if (maxHp != 0)
            value = hp / maxHp;

        sliderHp.GetComponent<Slider>().value = value;
    }

    /// <summary>
    /// 降低骷髅的血量
    /// </summary>
    /// <param name="value">减的值</param>
    protected void ReduceHp(int value = 1)
    {
        if (false == needBlood)
        {
            return;
        }

        mHp -= value;
        // Hp is clamped at zero, so overkill still ends in exactly one GameSuccess through the
        // check below.
        mHp = Mathf.Max(mHp, 0);
        ChangeHp(mHp, MaxHp);

        //处理骷髅受击
        SprSkullBeAttack();

        //处理骷髅痛苦
        if (effectSkull)
        {
            effectSkull.PlayEffect();
        }

        if (mHp == 0)
        {
            //游戏胜利
            GameSuccess();
        }
    }

    /// <summary>
    /// 游戏胜利
    /// </summary>
    protected void GameSuccess()
    {
        // The countdown timer is cleared before reporting, so OnQteGameCountdown cannot later
        // report a failure after a success.
        ValroVo.Timer.TimerManager.Clear(ValroVo.Timer.eTimerName.QteGameCountdown, OnQteGameCountdown);
        //返回Qte结果：成功
        QteGameCtrl.Instance.OnQteGameComplete(EQteResult.Success);
        Close();
    }

    /// <summary>
    /// 游戏失败
    /// </summary>
    protected void GameFail()
    {
        ValroVo.Timer.TimerManager.Clear(ValroVo.Timer.eTimerName.QteGameCountdown, OnQteGameCountdown);
        //返回Qte结果：失败
        QteGameCtrl.Instance.OnQteGameComplete(EQteResult.Fail);
        Close();
    }

    //点击游戏标题
    private void OnClickSprTitle()
    {
        //清除点击监听
        sprTitle.GetComponent<Button>().onClick.RemoveListener(OnClickSprTitle);
        ValroVo.Timer.TimerManager.ClearAll(ValroVo.Timer.eTimerName.QteSprTitleUp);

        //标题动画开始 先播标题动画  标题动画结束后 开始倒计时 倒计时时长二十秒
        sprTitle.DOLocalMoveY(600f, 0.5f, false).SetUpdate(true).onComplete = () =>
        {
            // Only once the game frame has finished fading in does the subclass get
            // OnTitleMoveComplete, where input or targets are enabled.
            gameFrame.GetComponent<CanvasGroup>().DOFade(1, 0.5f).SetUpdate(true).SetEase(Ease.Linear).onComplete = OnTitleMoveComplete;

            AudioManager.Instance.PlaySound(ESoundName.QteCountdown, true);

            //标题动画结束后 初始倒计时
            mCountdownFrame = GameTimeFrame;
            ValroVo.Timer.TimerManager.Loop(ValroVo.Timer.eTimerName.QteGameCountdown, RefreshFrame, OnQteGameCountdown);
        };
    }


}
