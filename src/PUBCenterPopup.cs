/*
 * Shows up to six PUB slots taken from PubCenterController. Each slot is drawn as normal
 * (unlocked, with an upgrade button), premium (locked, with an unlock button, only past node 8) or
 * locked text. updateUI rebuilds allPUBs and the slots on init and whenever the popup returns to
 * the foreground. Each slot button carries its slot index in userData, and the click handlers use
 * it to index allPUBs. Gold and bean counters follow change events subscribed in Start and removed
 * in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;

public class PUBCenterPopup : SwfPopup
{
    /// <summary>
    /// Slot clip names are built as "pubSlot0" + (i+1), so slots 0 to 5 map to pubSlot01 to
    /// pubSlot06.
    /// </summary>
    private const int VISIBLE_SLOTS = 6;
    /// <summary>
    /// Filled by updateUI; index i matches slot pubSlot0(i+1) and the userData stored on that
    /// slot's buttons.
    /// </summary>
    private List<PUB> allPUBs;

    protected override void InitPopup()
    {
        setBeanAmountText(FarmCubes.getInstance().SoftCurrencyController.GetSoftCurrencyCount());
        updateUI();
        PlayMakerEventBridge.DispatchEvent(PlayMakerExternalEvent.OPENNED_PUB_CENTER);
        
        FarmCubeAnalytics.getInstance().EnterORExistPUBCenter(true);
    }

    public override void DidMoveToForeground()
    {
        base.DidMoveToForeground();
        // updateUI reads movie clips, so it runs here only once the popup has loaded.
        if(IsLoaded)
        {
            updateUI();
        }
        
    }

    /// <summary>
    /// Disables the back and gold-add buttons, then enables both slot buttons only where the PUB's
    /// type matches; e.g. if allPUBs[2] matches, only pubSlot03 stays clickable.
    /// </summary>
    public void MaskSlotInput( PUBType clickablePUB )
    {
        GetButton("buttonBackAll01").Disable();
        GetButton("screenGoldCounterModule01.buttonMiniAdd").Disable();

        for( int i=0; i < allPUBs.Count; i++ )
        {
            if(allPUBs[i].Type != clickablePUB)
            {
                GetButton("pubSlot0" + (i+1) + ".pubLevelInfoX.buttonUpGrade01").Disable();
                GetButton("pubSlot0" + (i+1) + ".buttonUnlock01").Disable();
            }
            else
            {
                GetButton("pubSlot0" + (i+1) + ".pubLevelInfoX.buttonUpGrade01").Enable();
                GetButton("pubSlot0" + (i+1) + ".buttonUnlock01").Enable();
            }
        }
    }

    /// <summary>
    /// Same as the overload above but leaves no slot clickable.
    /// </summary>
    public void MaskSlotInput()
    {
        GetButton("buttonBackAll01").Disable();
        GetButton("screenGoldCounterModule01.buttonMiniAdd").Disable();

        for( int i=0; i < allPUBs.Count; i++ )
        {
            GetButton("pubSlot0" + (i+1) + ".pubLevelInfoX.buttonUpGrade01").Disable();
            GetButton("pubSlot0" + (i+1) + ".buttonUnlock01").Disable();
        }
    }

    public void UnmaskSlotInput()
    {
        GetButton("buttonBackAll01").Enable();
        GetButton("screenGoldCounterModule01.buttonMiniAdd").Enable();

        // Loops over all six slot names rather than allPUBs.Count.
        for( int i=0; i < VISIBLE_SLOTS; i++ )
        {
            GetButton("pubSlot0" + (i+1) + ".pubLevelInfoX.buttonUpGrade01").Enable();
            GetButton("pubSlot0" + (i+1) + ".buttonUnlock01").Enable();
        }
    }

    private void updateUI()
    {
        allPUBs = FarmCubes.getInstance().PubCenterController.GetAllPUBS();

        for( int i=0; i < VISIBLE_SLOTS; i++ )
        {
            string nameLabel = "pubSlot0" + (i+1) + ".pubLevelInfoX.textContainerPubName01.txtPubName";
            string levelLabel = "pubSlot0" + (i+1) + ".pubLevelInfoX.textContainerPubLevel01.txtPubLevel";

            SWFButton button = GetButton("pubSlot0" + (i+1) + ".pubLevelInfoX.buttonUpGrade01");
            // Stores the list index so handleUpgradeButton can find the PUB for this slot.
            button.userData = i;

            (GetMovieClip("pubSlot0"+(i+1)).getChildByName("starBox01").getChildByName("shinyStars01") as MovieClip).visible = false;

            // With 4 PUBs, slots 5 and 6 fail i < allPUBs.Count and fall to the locked branch; a
            // locked premium PUB shows as premium only when the last unlocked node is above 8.
            if( i < allPUBs.Count && ! allPUBs[i].Locked )
            {
                PUB pub = allPUBs[i];

                // Get the correct MovieClip state and update the UI elements
                GetMovieClip("pubSlot0" + (i+1)).gotoAndStop("normal");

                button.visible = true;
                checkTodDisplayButtonAndButtonEffect(pub, i, button);

                button.Enable();
                
                // Removing before adding keeps repeated updateUI calls from stacking duplicate
                // click handlers.
                button.removeEventListener(MouseEvent.CLICK, handleUpgradeButton);
                button.addEventListener(MouseEvent.CLICK, handleUpgradeButton);

                (GetMovieClip("pubSlot0"+(i+1)).getChildByName("pubDisplayX") as MovieClip).gotoAndStop(pub.GetFrameLabel());
                SetTextField(nameLabel, pub.Name);
                SetTextField(levelLabel, pub.Level.ToString());
            }
            else if( i < allPUBs.Count && allPUBs[i].IsPremium && UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false) > 8)
            {

                PUB pub = allPUBs[i];
                GetMovieClip("pubSlot0" + (i+1)).gotoAndStop("premium");

                // Get the correct MovieClip state and update the UI elements
                SWFButton buttonUnlockButton = GetButton("pubSlot0" + (i+1) + ".buttonUnlock01");
                buttonUnlockButton.userData = i;

                // Same remove-then-add guard for the unlock button.
                buttonUnlockButton.removeEventListener(MouseEvent.CLICK, handleUnlockButton);
                buttonUnlockButton.addEventListener(MouseEvent.CLICK, handleUnlockButton);

                (GetMovieClip("pubSlot0"+(i+1)).getChildByName("pubDisplayX") as MovieClip).gotoAndStop(pub.GetFrameLabel());
            }
            else
            {
                button.Disable();
                button.visible = false;

                SetTextField(nameLabel, "Locked");
                SetTextField(levelLabel, "0");
            }

        }
    }

    /// <summary>
    /// Shows the shiny stars when beans cover the next upgrade and the PUB is below max level, e.g.
    /// cost 100, beans 150, level 2 of 5. At max level the button and the stars are hidden.
    /// </summary>
    void checkTodDisplayButtonAndButtonEffect(PUB pub, int index, SWFButton button)
    {
        int beanCount = FarmCubes.getInstance().SoftCurrencyController.GetSoftCurrencyCount();
        if (beanCount >= pub.CostForNextUpgrade() && pub.Level < pub.MaxLevel)
        {
            (GetMovieClip("pubSlot0" + (index + 1)).getChildByName("starBox01").getChildByName("shinyStars01") as MovieClip).visible = true;
        }

        if (pub.Level == pub.MaxLevel)
        {
            button.visible = false;
            (GetMovieClip("pubSlot0" + (index + 1)).getChildByName("starBox01").getChildByName("shinyStars01") as MovieClip).visible = false;
        }
    }


    protected override void Start()
    {
        base.Start();
        //Add event listener for gold changes
        setCurrentGold();
        GoldStore.OnGoldChanged += handleGoldChanged;
        FarmCubes.getInstance().SoftCurrencyController.OnSoftCurrencyChanged += setBeanAmountText;
    }
    /// <summary>
    /// Escape closes the popup only when AndroidBackButtonEnabled is set, and it skips the exit
    /// analytics that the back button sends.
    /// </summary>
    void Update()
    {
        base.Update();
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (FarmCubes.getInstance().AndroidBackButtonEnabled)
            {
                closeSelf();
            }
        }
    }

    void OnDestroy()
    {
        // Remove listeners
        for (int i = 0; i < allPUBs.Count; i++)
        {
            SWFButton button = GetButton("pubSlot0" + (i + 1) + ".pubLevelInfoX.buttonUpGrade01");
            button.removeAllEventListeners(MouseEvent.CLICK);
        }
        
        // These unsubscriptions mirror the two subscriptions in Start.
        GoldStore.OnGoldChanged -= handleGoldChanged;
        FarmCubes.getInstance().SoftCurrencyController.OnSoftCurrencyChanged -= setBeanAmountText;
    }

    private void handleUpgradeButton(CEvent e)
    {
        // userData holds the boxed slot index set in updateUI.
        if((allPUBs[(int)(e.currentTarget as DisplayObject).userData]).Type == PUBType.BeanFarmA)
        {
            PlayMakerEventBridge.DispatchEvent(PlayMakerExternalEvent.PRESS_RODEO_JOE);
        }

        PopupManager.SpawnPopup(PopupType.PUBUpgradePopup, allPUBs[(int)(e.currentTarget as DisplayObject).userData], null);
    }

    private void handleUnlockButton(CEvent e)
    {
        int currentIndex = (int)(e.currentTarget as DisplayObject).userData;
        // The frame label for level 0 serves as the PUB id in the analytics event.
        String pubId = allPUBs[currentIndex].GetFrameLabel(0);

        FarmCubeAnalytics.getInstance().LogEventWithPUBId(pubId, FarmCubeAnalytics.PremiumPUBPurchaseAction.Select);
        PopupManager.SpawnPopup(PopupType.BuyPUBPopup, allPUBs[currentIndex], null);
    }

    private void setGoldAmountText(string number)
    {
        SetTextField("screenGoldCounterModule01.goldCounterTextHolder.txtGoldCounter", number, "Shadow");
    }

    private void setCurrentGold()
    {
        setGoldAmountText(GoldStore.GetGoldLeft().ToString());
    }

    private void handleGoldChanged(int gold)
    {
        setGoldAmountText(gold.ToString());
    }

    private void setBeanAmountText(int number)
    {
        SetTextField("screenBeansCounterModule01.beanCounterTextHolder01.txtBeanCounter", number.ToString());
    }

    protected override void handleClick(string buttonName)
    {
        switch (buttonName)
        {
            case "buttonMiniAdd":
                FarmSoundManager.Instance.Play(FCSoundEvent.FCSidePanelIn);
                // The gold screen is logged as opened from the map screen.
                FarmCubeAnalytics.getInstance().ViewThisScreenFrom(Analytics.ScreenType.GoldScreen, Analytics.ScreenType.MapScreen);
                PopupManager.SpawnPopup(PopupType.BuyGoldPopup, null, null);
                break;
            case "buttonBackAll01":
                FarmCubeAnalytics.getInstance().EnterORExistPUBCenter(false);
                closeSelf();
                break;
            default:
                break;
        }
    }
}
