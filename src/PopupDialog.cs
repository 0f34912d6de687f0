/*
 * A detail popup for a role, monster or effect. InitUI reads the popup type and config id, fills
 * the name, description and icon from the config maps, and chooses which of the equip, buy, OK and
 * trial buttons to show. The click handlers buy, equip or request a rewarded ad. Each buy click
 * that reaches the end of its handler starts a coin burst; the burst reschedules itself on a
 * one-shot timer and closes the dialog when its count runs out. A trial end time that lies ahead
 * is shown as a countdown refreshed every 500 ms, and RemoveFromStage clears both timers.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ValroVo;
using ValroVo.UI;
using static AutoConfig;
using ValroVo.SceneObj;
using ValroVo.Timer;
using ValroVo.Utils;

public class PopupDialog : DialogBase
{
    #region UI

    [SerializeField]
    Button btnClose;

    [SerializeField]
    Image sprIcon;

    [SerializeField]
    Text textName;

    [SerializeField]
    Text textIntroduction;

    [SerializeField]
    Button btnEquip;

    [SerializeField]
    Button btnBuySoul;

    [SerializeField]
    Button btnBuyMoon;

    [SerializeField]
    Button btnOk;

    [SerializeField]
    Button btnTrial;

    [SerializeField]
    Text textTrial;

    #endregion

    #region SceneNode

    [SerializeField]
    Transform effectNode;

    [SerializeField]
    SceneEffect effectSoul;

    [SerializeField]
    Transform effectCoin;

    #endregion

    #region Properties

    /// <summary>
    /// Set by SetPopupType. It selects the branch in InitUI, in UpdateBtnState and in each click
    /// handler.
    /// </summary>
    EPopupType mPopupType;

    /// <summary>
    /// Config id looked up in the role, monster or effect map that matches the popup type.
    /// </summary>
    int mId;

    /// <summary>
    /// Only UpdateRoleInfo fills mMoneyType and mPrice. UpdateBtnStateRoleInfo reads them to pick
    /// the buy button.
    /// </summary>
    eMoneyType mMoneyType;

    float mPrice;

    #endregion

    /// <summary>
    /// Coins spawned after a soul or moon click. ShowCoinEffect counts down from this value.
    /// </summary>
    readonly int MaxSoulCoinNum = 30;

    readonly int MaxMoonCoinNum = 10;

    #region UnityFunc

    protected override void InitUI()
    {
        // Roles go through UpdateRoleInfo. Monsters hide every action button, leaving only the
        // close button. Effects choose their buttons from equip, ownership and affordability.
        switch (mPopupType)
        {
            case EPopupType.Role:
                UpdateRoleInfo();
                Singleton<DataPointCtrl>.Instance.SendEnterSceneEvent(DPEnterScene.EType.hero2);
                break;

            case EPopupType.Monster:
                Singleton<DataPointCtrl>.Instance.SendEnterSceneEvent(DPEnterScene.EType.monster2);
                btnEquip.gameObject.SetActive(false);
                btnBuySoul.gameObject.SetActive(false);
                btnBuyMoon.gameObject.SetActive(false);
                btnOk.gameObject.SetActive(false);
                btnTrial.gameObject.SetActive(false);

                if (Singleton<ConfigManager>.Instance.GetConfig().o_config_monster_map.TryGetValue(mId,
                        out var monsterInfo))
                {
                    textName.text = monsterInfo.name;
                    textIntroduction.text = monsterInfo.description;
                }

                if (LoadHelper.LoadRes<Sprite>(Global.IconMonsterDirPath, monsterInfo.iconName, out var monsterSprite))
                {
                    sprIcon.sprite = monsterSprite;
                    // The icon rect is resized to the texture's pixel size, so the sprite shows at
                    // its native dimensions.
                    sprIcon.GetComponent<RectTransform>().sizeDelta =
                        new Vector2(monsterSprite.texture.width, monsterSprite.texture.height);
                }

                break;

            case EPopupType.Effect:
                Singleton<DataPointCtrl>.Instance.SendEnterSceneEvent(DPEnterScene.EType.effect2);
                if (Singleton<ConfigManager>.Instance.GetConfig().o_config_effect_map.TryGetValue(mId,
                        out var effectInfo))
                {
                    textName.text = effectInfo.name;
                    textIntroduction.text = effectInfo.description;
                }

                if (LoadHelper.LoadRes<Sprite>(Global.IconEffectDirPath, effectInfo.iconName, out var effectSprite))
                {
                    sprIcon.sprite = effectSprite;
                    sprIcon.GetComponent<RectTransform>().sizeDelta =
                        new Vector2(effectSprite.texture.width, effectSprite.texture.height);
                }

                // An effect equipped as the current hit or aura shows only OK. An owned but
                // unequipped effect shows only Equip. Otherwise Trial is shown, plus Buy in the
                // effect's currency if affordable, or OK if not. Example: a soul-priced effect
                // costing 100 with 80 soul available shows Trial and OK.
                if (Singleton<CollectCtrl>.Instance.CurrentHitEffect == effectInfo.id ||
                    Singleton<CollectCtrl>.Instance.CurrentAuraEffect == effectInfo.id)
                {
                    btnEquip.gameObject.SetActive(false);
                    btnBuySoul.gameObject.SetActive(false);
                    btnBuyMoon.gameObject.SetActive(false);
                    btnOk.gameObject.SetActive(true);
                    btnTrial.gameObject.SetActive(false);
                }
                else if (Singleton<CollectCtrl>.Instance.CollectEffectInfos.Contains(effectInfo.id))
                {
                    btnEquip.gameObject.SetActive(true);
                    btnBuySoul.gameObject.SetActive(false);
                    btnBuyMoon.gameObject.SetActive(false);
                    btnOk.gameObject.SetActive(false);
                    btnTrial.gameObject.SetActive(false);
                }
                else
                {
                    btnTrial.gameObject.SetActive(true);
                    btnEquip.gameObject.SetActive(false);
                    if (effectInfo.moneyType == eMoneyType.SoulCoin)
                    {
                        if (effectInfo.price <= Singleton<MoneyCtrl>.Instance.SoulCoin)
                        {
                            btnBuySoul.gameObject.SetActive(true);
                            btnBuyMoon.gameObject.SetActive(false);
                            btnOk.gameObject.SetActive(false);
                        }
                        else
                        {
                            btnBuySoul.gameObject.SetActive(false);
                            btnBuyMoon.gameObject.SetActive(false);
                            btnOk.gameObject.SetActive(true);
                        }
                    }
                    else if (effectInfo.moneyType == eMoneyType.MoonCoin)
                    {
                        if (effectInfo.price <= Singleton<MoneyCtrl>.Instance.MoonCoin)
                        {
                            btnBuySoul.gameObject.SetActive(false);
                            btnBuyMoon.gameObject.SetActive(true);
                            btnOk.gameObject.SetActive(false);
                        }
                        else
                        {
                            btnBuySoul.gameObject.SetActive(false);
                            btnBuyMoon.gameObject.SetActive(false);
                            btnOk.gameObject.SetActive(true);
                        }
                    }
                }

                break;
        }

        // Runs after the type branch for every type. It starts the trial countdown when the end
        // time for mId lies ahead, and it recomputes the buttons only for roles.
        UpdateView();
    }

    protected override void InitEvent()
    {
        btnClose.onClick.AddListener(OnClickBtnClose);
        btnEquip.onClick.AddListener(OnClickBtnEquip);
        btnBuySoul.onClick.AddListener(OnClickBtnSoul);
        btnBuyMoon.onClick.AddListener(OnClickBtnMoon);
        btnOk.onClick.AddListener(OnClickBtnOk);
        btnTrial.onClick.AddListener(OnClickBtnTrial);
    }

    protected override void OnDisplay()
    {
    }

    protected override void RemoveFromStage()
    {
        // Both timers call back into this dialog. Clearing them when it leaves the stage stops a
        // pending coin spawn or countdown tick from reaching it after removal.
        TimerManager.Clear(eTimerName.PopupDialogCoinEffect, ShowCoinEffect);
        TimerManager.Clear(eTimerName.TrialRoleTimer, TrialTimeUpdate);
    }

    protected override void OnUpdate()
    {
    }

    #endregion

    /// <summary>
    /// InitUI and the click handlers read the stored type and id, so SetPopupType and SetConfigId
    /// have to be called before the dialog initialises.
    /// </summary>
    public void SetPopupType(EPopupType popupType)
    {
        mPopupType = popupType;
    }

    public void SetConfigId(int id)
    {
        mId = id;
    }

    #region UIEvent

    void OnClickBtnClose()
    {
        Close();
    }

    void OnClickBtnEquip()
    {
        // Role sets the current role and closes. Effect equips into the hit or aura slot by its
        // effect type and closes. Monster does nothing and keeps the dialog open.
        switch (mPopupType)
        {
            case EPopupType.Role:
                Singleton<CollectCtrl>.Instance.SetCurrentRoleId(mId);
                Close();
                break;

            case EPopupType.Monster:
                break;

            case EPopupType.Effect:
                if (Singleton<ConfigManager>.Instance.GetConfig().o_config_effect_map.TryGetValue(mId,
                        out var effectInfo))
                {
                    if (effectInfo.effectType == eEffectType.Hit)
                    {
                        Singleton<CollectCtrl>.Instance.SetCurrentHitEffect(mId);
                    }
                    else if (effectInfo.effectType == eEffectType.Aura)
                    {
                        Singleton<CollectCtrl>.Instance.SetCurrentAuraEffect(mId);
                    }
                }

                Close();
                break;
        }
    }

    private void OnClickBtnSoul()
    {
        switch (mPopupType)
        {
            case EPopupType.Role:
                // An owned role skin returns before any charge, so neither the coin burst nor the
                // close follows.
                if (Singleton<CollectCtrl>.Instance.HasRoleSkin(mId))
                {
                    return;
                }

                if (Singleton<ConfigManager>.Instance.GetConfig().o_config_role_map.TryGetValue(mId, out var roleInfo))
                {
                    // Because of && short-circuiting, ReduceSoul runs only for a soul-priced role,
                    // and only a true result unlocks it. The role is then added, made current, its
                    // sound played and a purchase event sent with the price as the soul amount.
                    if (roleInfo.moneyType == eMoneyType.SoulCoin &&
                        Singleton<MoneyCtrl>.Instance.ReduceSoul(roleInfo.price))
                    {
                        Singleton<CollectCtrl>.Instance.AddRole(mId);
                        Singleton<CollectCtrl>.Instance.SetCurrentRoleId(mId);
                        Singleton<ValroVo.Audio.AudioManager>.Instance.PlayRoleSound(mId);
                        Singleton<DataPointCtrl>.Instance.SendHeroEvent(roleInfo.name, roleInfo.price, 0);
                    }
                }

                break;

            case EPopupType.Monster:
                break;

            case EPopupType.Effect:
                if (Singleton<ConfigManager>.Instance.GetConfig().o_config_effect_map.TryGetValue(mId,
                        out var effectInfo))
                {
                    if (effectInfo.moneyType == eMoneyType.SoulCoin &&
                        Singleton<MoneyCtrl>.Instance.ReduceSoul(effectInfo.price))
                    {
                        Singleton<CollectCtrl>.Instance.AddEffect(mId);
                        if (effectInfo.effectType == eEffectType.Hit)
                        {
                            Singleton<CollectCtrl>.Instance.SetCurrentHitEffect(mId);
                        }
                        else if (effectInfo.effectType == eEffectType.Aura)
                        {
                            Singleton<CollectCtrl>.Instance.SetCurrentAuraEffect(mId);
                        }

                        Singleton<DataPointCtrl>.Instance.SendEffectEvent(effectInfo.name, effectInfo.price, 0);
                    }
                }

                break;
        }

        // Reached by every branch that does not return, whatever the purchase outcome. The burst
        // starts after 100 ms with 30 coins and ends by closing the dialog.
        effectSoul.PlayEffect();
        TimerManager.Once(eTimerName.PopupDialogCoinEffect, 100, false, ShowCoinEffect, MaxSoulCoinNum);
    }

    private void OnClickBtnMoon()
    {
        switch (mPopupType)
        {
            // No ownership check comes first here. The money type test and the ReduceMoonCoin
            // result alone decide the unlock.
            case EPopupType.Role:
                if (Singleton<ConfigManager>.Instance.GetConfig().o_config_role_map.TryGetValue(mId, out var roleInfo))
                {
                    if (roleInfo.moneyType == eMoneyType.MoonCoin &&
                        Singleton<MoneyCtrl>.Instance.ReduceMoonCoin(roleInfo.price))
                    {
                        Singleton<CollectCtrl>.Instance.AddRole(mId);
                        Singleton<CollectCtrl>.Instance.SetCurrentRoleId(mId);
                        Singleton<ValroVo.Audio.AudioManager>.Instance.PlayRoleSound(mId);
                        // The price goes in the third argument and zero in the second, the reverse
                        // of the soul handler.
                        Singleton<DataPointCtrl>.Instance.SendHeroEvent(roleInfo.name, 0, roleInfo.price);
                    }
                }

                break;

            case EPopupType.Monster:

                break;

            case EPopupType.Effect:
                if (Singleton<ConfigManager>.Instance.GetConfig().o_config_effect_map.TryGetValue(mId,
                        out var effectInfo))
                {
                    if (effectInfo.moneyType == eMoneyType.MoonCoin &&
                        Singleton<MoneyCtrl>.Instance.ReduceMoonCoin(effectInfo.price))
                    {
                        Singleton<CollectCtrl>.Instance.AddEffect(mId);
                        if (effectInfo.effectType == eEffectType.Hit)
                        {
                            Singleton<CollectCtrl>.Instance.SetCurrentHitEffect(mId);
                        }
                        else if (effectInfo.effectType == eEffectType.Aura)
                        {
                            Singleton<CollectCtrl>.Instance.SetCurrentAuraEffect(mId);
                        }

                        Singleton<DataPointCtrl>.Instance.SendEffectEvent(effectInfo.name, 0, effectInfo.price);
                    }
                }

                break;
        }

        effectSoul.PlayEffect();
        // The same burst as the soul handler, but with 10 coins.
        TimerManager.Once(eTimerName.PopupDialogCoinEffect, 100, false, ShowCoinEffect, MaxMoonCoinNum);
    }

    private void OnClickBtnOk()
    {
        Close();
    }

    private void AdCallback(AdState state, string[] err)
    {
        // Any type other than Role is reported with the tryEffect scene type.
        DPRewardAD.ESceneType sceneType =
            mPopupType == EPopupType.Role ? DPRewardAD.ESceneType.tryHero : DPRewardAD.ESceneType.tryEffect;
        switch (state)
        {
            case AdState.Ready:
                break;

            case AdState.Finish:
                // On Finish only a role trial is granted: SetTrialRoleId is called, then
                // UpdateView restarts the countdown and recomputes the buttons. An effect trial
                // only sends the event.
                if (mPopupType == EPopupType.Role)
                {
                    Singleton<CollectCtrl>.Instance.SetTrialRoleId(mId);
                    UpdateView();
                }

                Singleton<DataPointCtrl>.Instance.SendRewardAdEvent(sceneType, DPRewardAD.EOPType.done, "0");
                break;

            case AdState.Skip:
            case AdState.Close:
                // err[0] is read for Skip, Close and Error, so the ad callback must pass a
                // non-empty array in those states.
                Singleton<DataPointCtrl>.Instance.SendRewardAdEvent(sceneType, DPRewardAD.EOPType.cancel, err[0]);
                break;

            case AdState.Error:
                Singleton<SysInfoCtrl>.Instance.AppendMsg("广告准备中，请稍后再试");
                Singleton<DataPointCtrl>.Instance.SendRewardAdEvent(sceneType, DPRewardAD.EOPType.cancel, err[0]);
                break;

            case AdState.Click:
                Singleton<DataPointCtrl>.Instance.SendRewardAdEvent(sceneType, DPRewardAD.EOPType.click_ad, "0");
                break;

            case AdState.Show:
                Singleton<DataPointCtrl>.Instance.SendRewardAdEvent(sceneType, DPRewardAD.EOPType.show, "0");
                // Show also raises AdManager's AdShow flag besides sending the event.
                Singleton<AdManager>.Instance.AdShow = true;
                break;

            default:
                break;
        }
    }

    #endregion

    #region Actions

    void ShowCoinEffect(object[] args)
    {
        // args[0] holds the coins still to spawn, boxed as an int. At zero or below, the effect
        // stops and the dialog closes, which ends the chain.
        int num = (int)args[0];
        if (num <= 0)
        {
            effectSoul.StopEffect();
            Close();
            return;
        }

        // Random.Range with int bounds excludes the maximum, so each tick spawns 1 to 3 coins.
        // Example: with 30 left and 3 spawned, the next tick runs 200 ms later with 27. The last
        // tick can go below zero, which the check above handles.
        int onceNum = UnityEngine.Random.Range(1, 4);
        for (int i = 0; i < onceNum; i++)
        {
            var coin = Instantiate(effectCoin);
            coin.SetParent(effectNode);
            coin.localScale = Vector3.one;
            // Each coin is a copy of the template, parented under effectNode at unit scale, and
            // given a zero start point and a fixed end point.
            coin.GetComponent<EffectCommonCoin>().SetPoints(Vector3.zero, new Vector3(489, -1352, 0));
        }

        TimerManager.Once(eTimerName.PopupDialogCoinEffect, 200, false, ShowCoinEffect, num - onceNum);
    }

    void OnClickBtnTrial()
    {
        // Monster popups have no trial. Role and effect popups request the rewarded ad with
        // AdCallback, then send a click event tagged with the matching scene type.
        if (mPopupType != EPopupType.Role && mPopupType != EPopupType.Effect)
        {
            return;
        }

        Singleton<AdManager>.Instance.ShowRewardedVideoAd(AdCallback);

        if (mPopupType == EPopupType.Role)
        {
            Singleton<DataPointCtrl>.Instance.SendRewardAdEvent(DPRewardAD.ESceneType.tryHero,
                DPRewardAD.EOPType.click, "1");
        }
        else if (mPopupType == EPopupType.Effect)
        {
            Singleton<DataPointCtrl>.Instance.SendRewardAdEvent(DPRewardAD.ESceneType.tryEffect,
                DPRewardAD.EOPType.click, "1");
        }
    }

    void UpdateView()
    {
        InitTrialTimeout();
        UpdateBtnState();
    }

    void UpdateBtnState()
    {
        if (mPopupType == EPopupType.Role)
        {
            UpdateBtnStateRoleInfo();
        }
    }

    void UpdateBtnStateRoleInfo()
    {
        // When TrialRoleId is non-zero, the current-role check is skipped: an owned role shows
        // Equip, anything else shows Trial plus a buy button if affordable. When it is zero, the
        // current role shows only OK, an owned role shows Equip, and the rest follow the same
        // Trial and buy rules.
        if (Singleton<CollectCtrl>.Instance.TrialRoleId != 0)
        {
            if (Singleton<CollectCtrl>.Instance.CollectRoleInfos.Contains(mId))
            {
                btnEquip.gameObject.SetActive(true);
                btnBuySoul.gameObject.SetActive(false);
                btnBuyMoon.gameObject.SetActive(false);
                btnOk.gameObject.SetActive(false);
                btnTrial.gameObject.SetActive(false);
            }
            else
            {
                btnEquip.gameObject.SetActive(false);
                btnTrial.gameObject.SetActive(true);
                if (mMoneyType == eMoneyType.SoulCoin)
                {
                    if (mPrice <= Singleton<MoneyCtrl>.Instance.SoulCoin)
                    {
                        btnBuySoul.gameObject.SetActive(true);
                        btnBuyMoon.gameObject.SetActive(false);
                        btnOk.gameObject.SetActive(false);
                    }
                    else
                    {
                        // An unaffordable role leaves Trial as the only visible action button. An
                        // unaffordable effect in InitUI shows OK instead.
                        btnBuySoul.gameObject.SetActive(false);
                        btnBuyMoon.gameObject.SetActive(false);
                        btnOk.gameObject.SetActive(false);
                    }
                }
                else if (mMoneyType == eMoneyType.MoonCoin)
                {
                    if (mPrice <= Singleton<MoneyCtrl>.Instance.MoonCoin)
                    {
                        btnBuySoul.gameObject.SetActive(false);
                        btnBuyMoon.gameObject.SetActive(true);
                        btnOk.gameObject.SetActive(false);
                    }
                    else
                    {
                        btnBuySoul.gameObject.SetActive(false);
                        btnBuyMoon.gameObject.SetActive(false);
                        btnOk.gameObject.SetActive(false);
                    }
                }
            }
        }
        else
        {
            if (Singleton<CollectCtrl>.Instance.CurrentRoleId == mId)
            {
                btnEquip.gameObject.SetActive(false);
                btnBuySoul.gameObject.SetActive(false);
                btnBuyMoon.gameObject.SetActive(false);
                btnOk.gameObject.SetActive(true);
                btnTrial.gameObject.SetActive(false);
            }
            else if (Singleton<CollectCtrl>.Instance.CollectRoleInfos.Contains(mId))
            {
                btnEquip.gameObject.SetActive(true);
                btnBuySoul.gameObject.SetActive(false);
                btnBuyMoon.gameObject.SetActive(false);
                btnOk.gameObject.SetActive(false);
                btnTrial.gameObject.SetActive(false);
            }
            else
            {
                btnEquip.gameObject.SetActive(false);
                btnTrial.gameObject.SetActive(true);
                if (mMoneyType == eMoneyType.SoulCoin)
                {
                    if (mPrice <= Singleton<MoneyCtrl>.Instance.SoulCoin)
                    {
                        btnBuySoul.gameObject.SetActive(true);
                        btnBuyMoon.gameObject.SetActive(false);
                        btnOk.gameObject.SetActive(false);
                    }
                    else
                    {
                        btnBuySoul.gameObject.SetActive(false);
                        btnBuyMoon.gameObject.SetActive(false);
                        btnOk.gameObject.SetActive(false);
                    }
                }
                else if (mMoneyType == eMoneyType.MoonCoin)
                {
                    if (mPrice <= Singleton<MoneyCtrl>.Instance.MoonCoin)
                    {
                        btnBuySoul.gameObject.SetActive(false);
                        btnBuyMoon.gameObject.SetActive(true);
                        btnOk.gameObject.SetActive(false);
                    }
                    else
                    {
                        btnBuySoul.gameObject.SetActive(false);
                        btnBuyMoon.gameObject.SetActive(false);
                        btnOk.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stores the money type and price that UpdateBtnStateRoleInfo reads, so those fields are set
    /// before it runs. The buttons are set here and again by UpdateView at the end of InitUI.
    /// </summary>
    void UpdateRoleInfo()
    {
        if (Singleton<ConfigManager>.Instance.GetConfig().o_config_role_map.TryGetValue(mId, out var roleInfo))
        {
            textName.text = roleInfo.name;
            textIntroduction.text = roleInfo.description;
            mMoneyType = roleInfo.moneyType;
            mPrice = roleInfo.price;
        }

        if (LoadHelper.LoadRes<Sprite>(Global.IconRoleDirPath, roleInfo.iconName, out var roleSprite))
        {
            sprIcon.sprite = roleSprite;
            sprIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(roleSprite.texture.width, roleSprite.texture.height);
        }

        UpdateBtnStateRoleInfo();
    }

    void InitTrialTimeout()
    {
        // If the end time has already passed, the label is left unchanged and no timer starts.
        // Otherwise the label is filled at once and refreshed every 500 ms.
        if (Singleton<CollectCtrl>.Instance.GetTrialRoleSkinEndTime(mId) < TimeUtils.Now)
        {
            return;
        }

        TrialTimeUpdate(null);
        TimerManager.Loop(eTimerName.TrialRoleTimer, 500, TrialTimeUpdate, null);
    }

    void TrialTimeUpdate(object[] param)
    {
        long endTime = Singleton<CollectCtrl>.Instance.GetTrialRoleSkinEndTime(mId);
        // Once the trial has expired, the label goes back to the trial text and the loop clears
        // itself.
        if (endTime < TimeUtils.Now)
        {
            textTrial.text = "试用";
            TimerManager.Clear(eTimerName.TrialRoleTimer, TrialTimeUpdate);
            return;
        }

        // The remaining time is divided by 1000 and floored to a whole number; for example, a
        // difference of 65900 gives 65. GetTimeFormat then formats it with the first pattern in
        // TimeFormat.
        int endTimeSeconds = Mathf.FloorToInt((float)((endTime - TimeUtils.Now) / 1000));
        string endTimeFormat = TimeUtils.GetTimeFormat(endTimeSeconds, TimeUtils.TimeFormat[0]);
        textTrial.text = endTimeFormat;
    }

    #endregion
}
