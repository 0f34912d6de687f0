/*
 * Shows the main navigation panel. It displays the moon, soul and darts counts from MoneyCtrl,
 * opens the collect and sign dialogs, slides the settings background open and closed, returns to
 * the login state, and toggles music and voice mute with strikethrough overlays. The coin texts
 * are refreshed on display and again whenever a MoonCoinChange or SoulCoinChange event fires.
 * InitEvent binds both events and keeps their handles so that RemoveFromStage can unbind the same
 * bindings. The rank, music and voice buttons also feed DebugTool's open-key input.
 */
using DG.Tweening;
using ValroVo;
using ValroVo.Audio;
using ValroVo.MEvent;
using ValroVo.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 主要按钮界面View
/// </summary>
public class MainNavigateView : ViewBase
{
    [SerializeField]
    private Text txtSoulNum;//灵魂淘币数量

    [SerializeField]
    private Text txtMoonCoinNum;//月币数量

    [SerializeField]
    private Text txtDartsNum;//飞镖数量

    [SerializeField]
    private Button btnCollect;//[观灵堂]

    [SerializeField]
    private Button btnSign;//[签]

    [SerializeField]
    private Transform imageSetOpen;//设置面板打开背景

    [SerializeField]
    private Button btnSet;//[设置]

    [SerializeField]
    private Button btnHome;//[回家]

    [SerializeField]
    private Button btnRank;//[撩种]

    [SerializeField]
    private Button btnMusic;//[静音/开启] Music

    [SerializeField]
    private GameObject btnMusicClose;//[删除线] -Music

    [SerializeField]
    private Button btnVoice;//[静音/开启] Voice

    [SerializeField]
    private GameObject btnVoiceClose;//[删除线] -Voice

    /// <summary>
    /// Whether the settings background is currently scaled open. Each click of the settings button
    /// flips it, and it starts closed.
    /// </summary>
    private bool mSetOpen = false;
    /// <summary>
    /// Handle returned by EventManager.Bind. RemoveFromStage needs it, because UnBind takes the
    /// handle rather than the event type and callback.
    /// </summary>
    private EventObject mMoonCoinChangeEvent;//月币数量改变通知
    private EventObject mSoulCoinChangeEvent;//灵魂币数量改变通知

    protected override void InitUI()
    {
        
    }

    protected override void InitEvent()
    {
        // Each listener is added once here, so clicks reach their handlers only after InitEvent
        // has run.
        btnCollect.onClick.AddListener(OnClickBtnCollect);
        btnSign.onClick.AddListener(OnClickBtnSign);
        btnSet.onClick.AddListener(OnClickBtnSet);
        btnHome.onClick.AddListener(OnClickBtnbtnHome);
        btnRank.onClick.AddListener(OnClickBtnRank);
        btnMusic.onClick.AddListener(OnClickBtnMusic);
        btnVoice.onClick.AddListener(OnClickBtnVoice);

        //附加月币改变情况
        mMoonCoinChangeEvent = EventManager.Instance.Bind(eEventType.MoonCoinChange, OnMoonCoinChange);

        //附加灵魂币数量改变情况
        mSoulCoinChangeEvent = EventManager.Instance.Bind(eEventType.SoulCoinChange, OnSoulCoinChange);
    }

    protected override void OnDisplay()
    {
        // Events only report changes that happen while the view is bound, so both the coins and
        // the mute overlays are read afresh every time the view is shown.
        UpdateCoinInfo();
        UpdateAudioBtn();
    }

    protected override void RemoveFromStage()
    {
        //移除注册事件
        EventManager.Instance.UnBind(mMoonCoinChangeEvent);
        // Both bindings must be released here. Otherwise the callbacks would keep firing and write
        // into Text components of a view that has left the stage.
        EventManager.Instance.UnBind(mSoulCoinChangeEvent);
    }

    protected override void OnUpdate()
    {
        
    }

    /// <summary>
    /// 点击观灵堂
    /// </summary>
    private void OnClickBtnCollect()
    {
        //打开收藏对话框
        CollectCtrl.Instance.OpenCollectDialog(ECollectType.Role);
    }

    /// <summary>
    /// 点击签到
    /// </summary>
    private void OnClickBtnSign()
    {
        //打开签到对话框
        SignCtrl.Instance.OpenSignDialog();
    }

    /// <summary>
    /// 点击设置
    /// </summary>
    private void OnClickBtnSet()
    {
        // The background tweens only its Y scale, to 1 when opening and 0 when closing, over 0.3
        // s. SetUpdate(true) lets it run even while the game's time scale is 0.
        mSetOpen = !mSetOpen;
        //背景滚动
        imageSetOpen.DOScale(new Vector2(1f, mSetOpen ? 1 : 0), 0.3f).SetEase(Ease.Linear).SetUpdate(true);
        // The analytics event is sent only on the opening click; closing sends nothing.
        if (mSetOpen)
        {
            //发送打开设置界面打点 【LAC011】点击【设置】按钮
            DataPointCtrl.Instance.SendEnterSceneEvent(DPEnterScene.EType.setting);
        }
    }

    /// <summary>
    /// 点击返回登录界面
    /// </summary>
    private void OnClickBtnbtnHome()
    {
        //回到选角场景
        Gameloop.Instance.ToLoginState();
    }

    /// <summary>
    /// 月币数量改变回调
    /// </summary>
    private void OnMoonCoinChange(params object[] args)
    {
        //更新月币信息
        UpdateCoinInfo();
    }


    /// <summary>
    /// 点击排行榜
    /// </summary>
    private void OnClickBtnRank()
    {
        // This button does nothing but add Left_Right_Up to DebugTool's open keys. The music
        // button adds Left_Left_Right and the voice button clears the keys.
        DebugTool.Instance.AddOpenKey(OpenKey.Left_Right_Up);
    }

    /// <summary>
    /// 点击Music
    /// </summary>
    private void OnClickBtnMusic()
    {
        //改变音乐静音或开启
        AudioManager.Instance.ChangeMusicState();
        // MusicMute is read after ChangeMusicState, so the overlay shows the new state: it is
        // visible when music is now muted.
        btnMusicClose.SetActive(AudioManager.Instance.MusicMute);
        DebugTool.Instance.AddOpenKey(OpenKey.Left_Left_Right); //左左右开启
    }

    /// <summary>
    /// 点击Voice
    /// </summary>
    private void OnClickBtnVoice()
    {
        //改变声音静音或开启
        AudioManager.Instance.ChangeVoiceState();
        btnVoiceClose.SetActive(AudioManager.Instance.SoundMute);
        DebugTool.Instance.ClearOpenKeys();
    }

    /// <summary>
    /// 灵魂币数量改变回调
    /// </summary>
    private void OnSoulCoinChange(params object[] args)
    {
        //更新灵魂币信息
        UpdateCoinInfo();
    }

    /// <summary>
    /// 更新货币信息
    /// </summary>
    private void UpdateCoinInfo()
    {
        // No darts-change event is bound, so the darts text updates only on display or when a moon
        // or soul coin event triggers this method.
        txtMoonCoinNum.text = MoneyCtrl.Instance.MoonCoin.ToString();
        txtSoulNum.text = MoneyCtrl.Instance.SoulCoin.ToString();
        txtDartsNum.text = MoneyCtrl.Instance.DartsCoin.ToString();
    }

    /// <summary>
    /// 更新音乐按钮
    /// </summary>
    private void UpdateAudioBtn()
    {
        // Each overlay is active exactly when its channel is muted, matching what the click
        // handlers set.
        btnMusicClose.SetActive(AudioManager.Instance.MusicMute);
        btnVoiceClose.SetActive(AudioManager.Instance.SoundMute);
    }
}
