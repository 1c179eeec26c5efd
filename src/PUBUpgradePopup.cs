/*
 * Runs the upgrade screen for one PUB passed in as the popup parameter: its level art, icons, info
 * texts, upgrade cost, gold and bean counters, and a grow button. InitPopup wires press-and-hold
 * info bubbles and one-shot animation events, then updateUI draws everything, replaying the meter
 * only when meterDirty is set. Pressing grow spends soft currency through tryToGrowPUB, which
 * spawns an upgrade animation popup and upgrades through the pub controller. If currency is short,
 * a missing-currency popup opens, and a reported purchase retries the grow. When this popup comes
 * back to the foreground, it refetches the pub and redraws. Start subscribes to currency change
 * events and OnDestroy unsubscribes.
 */
using pumpkin.display;
using pumpkin.events;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PUBUpgradePopup : SwfPopup
{
    #region Private vars
    /// <summary>
    /// Each info button shows its bubble only while held: mouse down shows it, and mouse up or
    /// leave hides it.
    /// </summary>
    private SWFButton infoCharge;
    private SWFButton infoAbility;
    
    private MovieClip panelCharge;
    private MovieClip panelAbility;

    /// <summary>
    /// Assigned only in Start, yet tryToGrowPUB and the grow branch of handleClick dereference it,
    /// so grow clicks depend on Start having run.
    /// </summary>
    private ISoftCurrencyController softCurrencyController;
    private PUB pub;
    /// <summary>
    /// Set at init and after each upgrade, and cleared by every updateUI, so the meter animation
    /// replays only when the level may have changed.
    /// </summary>
    private bool meterDirty;
    #endregion

    #region MonoBehaviour hooks

    protected override void InitPopup()
    {
        base.InitPopup();

        // param must hold a PUB; the cast throws for any other type, and a null param leaves pub
        // null so updateUI fails on its first member access.
        pub = (PUB) param;

        panelCharge = GetMovieClip("infoBubbleContainerCharge01").getChildByName("infoBubbleCharge01") as MovieClip;
        panelCharge.visible = false;

        panelAbility = GetMovieClip("infoBubbleContainerAbility01").getChildByName("infoBubbleAbilty01") as MovieClip;
        panelAbility.visible = false;

        infoAbility = GetButton("buttonAbilityTxt01");
        infoCharge = GetButton("buttonChargeTxt01");

        infoAbility.addEventListener(MouseEvent.MOUSE_DOWN, holdMouseAbility);
        infoCharge.addEventListener(MouseEvent.MOUSE_DOWN, holdMouseCharge);

        infoAbility.addEventListener(MouseEvent.MOUSE_UP, releaseMouseAbility);
        infoCharge.addEventListener(MouseEvent.MOUSE_UP, releaseMouseCharge);

        // Leaving the button also hides the bubble, so dragging off it closes the bubble without a
        // release.
        infoAbility.addEventListener(MouseEvent.MOUSE_LEAVE, releaseMouseAbility);
        infoCharge.addEventListener(MouseEvent.MOUSE_LEAVE, releaseMouseCharge);

        // Both handlers remove themselves when they fire, so each event is forwarded to PlayMaker
        // once per popup.
        AddListenerToMainMovieClip("screenUpgradePubAnimatedIn", onAnimatedIn);
        GetMovieClip("upgradePubMeter01").addEventListener("upgradeToLevel2", onUpgradedPubToLevelTwo);
        // Forces the first draw to play the meter up to the current level.
        meterDirty = true;
        updateUI();
    }

    private void updateUI()
    {
        setupPUBAndIconMovieClip();
        setAllTextFields();

        if (meterDirty)
            GetMovieClip("upgradePubMeter01").gotoAndPlay("level" + pub.Level);
        meterDirty = false;

        if (!pub.IsUpgradable())
            GetButton("buttonGrow01").Disable();
    }

    public void MaskInput()
    {
        GetButton("buttonGrow01").Disable();
        GetButton("buttonBackAll01").Disable();
        GetButton("screenGoldCounterModule01.buttonMiniAdd").Disable();
    }

    public void UnmaskInput()
    {
        GetButton("buttonGrow01").Enable();
        GetButton("buttonBackAll01").Enable();
        GetButton("screenGoldCounterModule01.buttonMiniAdd").Enable();
    }

    /// <summary>
    /// Disables the three main buttons, then re-enables only the named one, so that button is the
    /// single usable control among them.
    /// </summary>
    public void MaskInput(string buttonName)
    {
        GetButton("buttonGrow01").Disable();
        GetButton("buttonBackAll01").Disable();
        GetButton("screenGoldCounterModule01.buttonMiniAdd").Disable();

        GetButton(buttonName).Enable();
    }

    private void setupPUBAndIconMovieClip()
    {
        // Level art uses the pub's own frame label for its level; the ability icon label is
        // "abilityIcon_" plus the pub type.
        GetMovieClip("pubDisplayCurrent").gotoAndStop(pub.GetFrameLabel(pub.Level));
        GetMovieClip("chargeIcon01").gotoAndStop(pub.ChargeIcon);
        GetMovieClip("abiltyIcon01").gotoAndStop("abilityIcon_" + pub.Type);
    }

    private void setAllTextFields()
    {
        SetTextField("infoBubbleContainerAbility01.infoBubbleAbilty01.txtAbilty", pub.ShortAbilityText);
        SetTextField("infoBubbleContainerCharge01.infoBubbleCharge01.txtCharge", pub.ShortChargeText);

        SetTextField("textContainerPubNameUpgrade01.txtPubName", pub.Name, "Shadow");

        // Shows the next upgrade cost, or "FULL" once the pub cannot be upgraded.
        SetTextField("textContainerUpgradeCost01.txtUpgradeCost", pub.IsUpgradable()? pub.CostForNextUpgrade().ToString() : "FULL", "Shadow");    
        
        setBeanAmountText(FarmCubes.getInstance().SoftCurrencyController.GetSoftCurrencyCount());
    }
    private void releaseMouseAbility(CEvent e) {
        panelAbility.visible = false;
    }

    private void releaseMouseCharge(CEvent e)
    {
        panelCharge.visible = false;
    }

    private void holdMouseAbility(CEvent e)
    {
        panelAbility.visible = true;
    }

    private void holdMouseCharge(CEvent e)
    {
        panelCharge.visible = true;
    }

    protected override void Start()
    {
        base.Start();   

        setCurrentGold();

        setBeanAmountText(FarmCubes.getInstance().SoftCurrencyController.GetSoftCurrencyCount());

        // Both handlers are removed in OnDestroy; the bean counter is also set once above because
        // the event only reports later changes.
        GoldStore.OnGoldChanged += handleGoldChanged;
        FarmCubes.getInstance().SoftCurrencyController.OnSoftCurrencyChanged += setBeanAmountText;

        softCurrencyController = FarmCubes.getInstance().SoftCurrencyController;
    }

    void OnDestroy()
    {
        GoldStore.OnGoldChanged -= handleGoldChanged;
        FarmCubes.getInstance().SoftCurrencyController.OnSoftCurrencyChanged -= setBeanAmountText;
    }

    public override void DidMoveToForeground()
    {
        base.DidMoveToForeground();

        // pub is replaced with the controller's current instance of the same type, so level and
        // cost reflect an upgrade made while the animation popup was on top; "as PUB" yields null
        // if the stored object is not a PUB.
        if (pub != null)
        {
            // Because this may be returning from animating the pub, refresh the gui
            pub = FarmCubes.getInstance().PubCenterController.GetPUBByType(pub.Type) as PUB;
            updateUI();
        }
    }
    #endregion
    #region private 

    bool tryToGrowPUB()
    {
        // Grows only when the balance covers the cost: cost 50 with 40 beans returns false, and
        // with 50 beans it proceeds.
        if (pub.CostForNextUpgrade() <= softCurrencyController.GetSoftCurrencyCount())
        {
            // The level-0 frame label is read before UpgradePUB, while pub.Level for analytics is
            // read after that call.
            string pubFrameLabel = pub != null? pub.GetFrameLabel(0) : null;

            // Spawn animation popup
            PopupManager.SpawnPopup(PopupType.PUBUpgradeAnimationPopup, pub);

            FarmSoundManager.Instance.Play("UpgradePUB".GetHashCode());

            FarmCubes.getInstance().PubCenterController.UpgradePUB(pub.Type);
            FarmCubeAnalytics.getInstance().PUBUpgrade(pubFrameLabel, pub.Level);

            // Makes that redraw replay the meter.
            meterDirty = true;
            return true;
        }

        return false;
    }

    // Playmaker Events
    void onAnimatedIn(CEvent e)
    {
        RemoveListenerFromMainMovieClip("screenUpgradePubAnimatedIn", onAnimatedIn);
        PlayMakerEventBridge.DispatchEvent(PlayMakerExternalEvent.GROW_POPUP_SPAWNED);
    }

    void onUpgradedPubToLevelTwo(CEvent e)
    {
        GetMovieClip("upgradePubMeter01").removeEventListener("upgradeToLevel2", onUpgradedPubToLevelTwo);
        PlayMakerEventBridge.DispatchEvent(PlayMakerExternalEvent.FINISHED_GROWING);
    }

    protected override void handleClick(string buttonName)
    {
        switch (buttonName)
        {
            case "buttonGrow01":

                // PRESS_GROW is dispatched before the upgradable check, so it fires even when the
                // pub is already full.
                PlayMakerEventBridge.DispatchEvent(PlayMakerExternalEvent.PRESS_GROW);
                if (!pub.IsUpgradable())
                    return;

                if (!tryToGrowPUB())
                {
                    // Shortfall in beans: cost 50 with 40 beans gives 10, the same amount sent to
                    // the popup below and logged after a purchase.
                    int beanAmount = pub.CostForNextUpgrade() - softCurrencyController.GetSoftCurrencyCount();

                    // The delegate runs when the missing-currency popup is dismissed; only a
                    // "SoftCurrency_Purchased" entry equal to "true" triggers the retry and the
                    // analytics call.
                    PopupManager.SpawnPopup(PopupType.MissingSoftCurrencyPopup, pub.CostForNextUpgrade() - softCurrencyController.GetSoftCurrencyCount(),
                        delegate (SwfPopup popup, Dictionary<string, string> returnDict)
                        {
                            string pubFrameLabel = pub != null? pub.GetFrameLabel(0) : null;
                            // Level is logged as 0 when no frame label could be read.
                            int level = pubFrameLabel != null? pub.Level : 0;
                            if (returnDict.ContainsKey("SoftCurrency_Purchased") && returnDict["SoftCurrency_Purchased"] == "true")
                            {
                                // Try to grow again
                                tryToGrowPUB();

                                FarmCubeAnalytics.getInstance().PUBBuyBeans(pubFrameLabel, level, beanAmount, true);
                            }

                        });
                }

                break;

            case "buttonBackAll01":
                closeSelf("transitionOut");
                break;

            case "buttonMiniAdd":
                // Opens the gold store and logs the screen change before spawning it.
                FarmSoundManager.Instance.Play("FCSidePanelIn".GetHashCode());
                FarmCubeAnalytics.getInstance().ViewThisScreenFrom(Analytics.ScreenType.GoldScreen, Analytics.ScreenType.PermaShopScreen);
                PopupManager.SpawnPopup(PopupType.BuyGoldPopup);
                break;

            default:
                break;
        }
    }

    private void setGoldAmountText(string number)
    {
        SetTextField("screenGoldCounterModule01.goldCounterTextHolder.txtGoldCounter", number, "Shadow");
    }

    private void setCurrentGold()
    {
        // Seeds the gold counter once; later values arrive through handleGoldChanged.
        setGoldAmountText(CYROTO.GoldStore.GetGoldLeft().ToString());
    }


    private void handleGoldChanged(int gold)
    {
        setGoldAmountText(gold.ToString());
    }

    private void setBeanAmountText(int number)
    {
        SetTextField("screenBeansCounterModule01.beanCounterTextHolder01.txtBeanCounter", number.ToString(), "Shadow");
    }
    #endregion


}
