/*
 * Offers a player who is out of hearts three ways to get more: a rewarded video worth one heart, a
 * gold refill that adds numberOfHearts, or a request to friends. Update redraws a countdown to the
 * next heart every frame. DidBecomeActive stores the popup parameter as the level number, which
 * the refill analytics later parse. A paid refill writes "DID_BUY_HEARTS" = "true" into returnData
 * before closing, and leaving from inside a game scene writes "false". When gold is short, the
 * buy-gold popup opens and its dismissal callback tries the same spend again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OutOfHeartsPopup : SwfPopup
{
    /// <summary>
    /// Gold price of one refill, passed to GoldStore.SpendGold by both the refill button and the
    /// buy-gold dismissal callback.
    /// </summary>
    int goldExpense = 12;
    /// <summary>
    /// Hearts granted by each successful paid refill.
    /// </summary>
    uint numberOfHearts = 5;
    /// <summary>
    /// The video button shows only when the last unlocked node id is at least this value, so node
    /// 21 hides it and node 22 shows it.
    /// </summary>
    const int MINIMUM_VIDEO_AD_LEVEL = 22;

    /// <summary>
    /// Text of the popup parameter, set in DidBecomeActive; the refill analytics pass it to
    /// int.Parse, so it must hold an integer by the time a refill is tried.
    /// </summary>
    String levelNumber;
    int stars;
    int levelId;
    FCLevelData levelData;
    /// <summary>
    /// Set when a login started from the Ask Friend button succeeds while a FarmGameScene exists;
    /// it is read only when the refill button finds too little gold, and then "AdvScene" is loaded.
    /// </summary>
    private bool pendingRestartMapScene = false;

    /// <summary>
    /// True while storage has no entry under the checked key; the back button reads it to decide on
    /// the starter pack.
    /// </summary>
    bool shouldSpawnStarterPack = false;

    private IVideoAdsManager videoAdsManager;
    
    protected override void Start()
    {
        base.Start();
        // Assigned before the visibility check below reads IsRewardVideoAvailable and before any
        // click can play a video.
        videoAdsManager = FyberAdsManager.Instance;
        FarmSoundManager.Instance.Play(FCSoundEvent.FCSidePanelIn);
        checkToSpawnStarterPackPopup();

        FarmCubeAnalytics.getInstance().HeartOut();

        // The condition is evaluated now, but the coroutine applies it one frame later.
        StartCoroutine( setVideoButtonVisibility(
            videoAdsManager.IsRewardVideoAvailable &&
            UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId() >= MINIMUM_VIDEO_AD_LEVEL
        ));
    }

    protected override void Update()
    {
        base.Update();
        UserItemController controller = UserItemHandler.GetInstance().Controller;
        // "FULL" stays when the controller is null or hearts are full; otherwise it becomes
        // minutes and seconds, e.g. 4 min 7 s left gives "04:07".
        string timerString = string.Empty;

        timerString = "FULL";

        if(controller != null)
        {

            if (!controller.IsHeartFull())
            {
                TimeSpan timeLeft = controller.GetTimeToNextHeartFulfilment();
                timerString = string.Format("{0:d2}:{1:d2}", timeLeft.Minutes, timeLeft.Seconds);
            }

        }

        SetTimeTextField(timerString);
    }

    // Private/Protected Methods --------------------------------
    void onVideoRewardFinished(bool rewardEarned)
    {
        if (rewardEarned)
        {
            FarmCubeAnalytics.getInstance().UnityRewardVideoSuccess("OutOfHearts");
            AppsFlyerAdsEventTracker tracker = AdsEventCenter.GetInstance().GetTracker<AppsFlyerAdsEventTracker>();
            if(tracker != null){
                tracker.CustomEvent("UnityAds_RewardedVideo_Finished"
                                , "OutOfHeartsPopup");
            }

            UserItemHandler.GetInstance().Controller.AddHeart(1);
            // This popup closes only after the one-heart confirmation is dismissed, through
            // onOneHeartPopupDismissed.
            PopupManager.SpawnPopup(PopupType.OneHeartPopup, null, onOneHeartPopupDismissed);
        }
    }

    void onOneHeartPopupDismissed(SwfPopup popup, Dictionary<string, string> param)
    {
        closeSelf();
    }

    void requestHeartsViaFB()
    {
        // The result callback is empty, so the request's outcome has no effect on this popup.
        CYROTO.RequestCenter.AskFromFriend(Request.ItemType.Heart, delegate(bool success)
        {

        });
    }

    /// <summary>
    /// This helper and the two below choose the screen type by whether a FarmGameScene is loaded:
    /// none means the popup was opened from the map.
    /// </summary>
    void selectAnalyticEventToBeFiredForSelectRefillHeart()
    {
        FarmGameScene gameScene = UnityEngine.Object.FindObjectOfType<FarmGameScene>();

        if (gameScene == null )
        {
            FarmCubeAnalytics.getInstance().SelectRefillHeart(int.Parse(levelNumber), Analytics.ScreenType.MapScreen);
        }
        else
        {
            FarmCubeAnalytics.getInstance().SelectRefillHeart(int.Parse(levelNumber), Analytics.ScreenType.LevelEndScreen);
        }
    }

    void selectAnalyticEventToBeFiredForGetRefillHeart()
    {
        FarmGameScene gameScene = UnityEngine.Object.FindObjectOfType<FarmGameScene>();

        if (gameScene == null )
        {
            FarmCubeAnalytics.getInstance().GetRefillHeart(int.Parse(levelNumber), Analytics.ScreenType.MapScreen);
        }
        else
        {
            FarmCubeAnalytics.getInstance().GetRefillHeart(int.Parse(levelNumber), Analytics.ScreenType.LevelEndScreen);
        }
    }

    void selectAnalyticEventToBeFiredForViewThisScreenFromEvent()
    {
        FarmGameScene gameScene = UnityEngine.Object.FindObjectOfType<FarmGameScene>();

        if (gameScene == null )
        {
            FarmCubeAnalytics.getInstance().ViewThisScreenFrom(Analytics.ScreenType.GoldScreen, Analytics.ScreenType.MapScreen);
        }
        else
        {
            FarmCubeAnalytics.getInstance().ViewThisScreenFrom(Analytics.ScreenType.GoldScreen, Analytics.ScreenType.GameScreen);
        }
    }

    void SetTimeTextField(String timeText)
    {
        SetTextField("textPanel.txtTimer", timeText);
    }

    /// <summary>
    /// Runs when BuyGoldPopup closes; it goes on only if that popup reported "GOLD_PURCHASED" with
    /// a value other than "0". If SpendGold still fails, nothing happens and this popup stays open.
    /// </summary>
    void onBuyGoldDismissed(SwfPopup popup, Dictionary<string, string> returnData)
    {
        if (returnData.ContainsKey("GOLD_PURCHASED") && returnData["GOLD_PURCHASED"] != "0")
        {
            // Hearts are checked first, so with hearts refilled to full meanwhile no gold is spent.
            if (!UserItemHandler.GetInstance().Controller.IsHeartFull())
            {
                if (GoldStore.SpendGold(goldExpense))
                {
                    selectAnalyticEventToBeFiredForGetRefillHeart();
                    GoldStore.GoldSyncController.reportBuyFullHearts();

                    UserItemHandler.GetInstance().Controller.AddHeart(numberOfHearts);
                    // this.returnData is this popup's own result dictionary, not the parameter of
                    // the same name that holds the buy-gold popup's result.
                    this.returnData.Add("DID_BUY_HEARTS", "true");
                    closeSelf();
                }
            }
        }
    }

    /// <summary>
    /// Matches the back button's close paths, but does not spawn the starter pack.
    /// </summary>
    public override void OnAndroidBack()
    {
        FarmGameScene gameScene = UnityEngine.Object.FindObjectOfType<FarmGameScene>();

        if (gameScene != null )
        {
            returnData.Add("DID_BUY_HEARTS", "false");
            closeSelf();
        }
        else
        {
            FarmSoundManager.Instance.Play(FCSoundEvent.FCSidePanelOut);
            closeSelf();
        }
    }

    public override void DidBecomeActive()
    {
        // The parameter is stored before base.DidBecomeActive runs.
        levelNumber = param.ToString();
        base.DidBecomeActive();
    }

    void checkToSpawnStarterPackPopup()
    {
        shouldSpawnStarterPack = !PersistentStorage.Exists("004_HeartOutFirst");
    }

    // Spawn the popup of type StarterPack.
    private void spawnStarterPackPopup()
    {
        // Skips everything when the bundle's last visit is marked done; otherwise it starts the
        // bundle, spawns the popup named by the bundle, and logs the time since the bundle started
        // along with the current hearts.
        if( BundlePackageManager.GetLastVisitIsDoneStatus(BundleEventData.BundleType.StarterPack) )
        {
            return;
        }
        
        // StartBundle comes first so that GetExistBundleFromType can find the bundle whose
        // PopupName is read next.
        BundlePackageManager.StartBundle( BundleEventData.BundleType.StarterPack );
        PopupType popupType = PopupType.GetPopupTypeByString( BundlePackageManager.GetExistBundleFromType( BundleEventData.BundleType.StarterPack ).PopupName );
        PopupManager.SpawnPopup( popupType, null, null );
        
		FarmCubeAnalytics.getInstance().StarterPackEvents(FarmCubeAnalytics.StaterPackActionType.Instantiate, BundlePackageManager.GetTimeDifferentFromStartTime(BundleEventData.BundleType.StarterPack), UserItemHandler.GetInstance().Controller.Hearts);
    }
    
    protected override void handleClick(string buttonName)
    {
        switch (buttonName)
        {
            case "buttonVideo01":
                // The analytics and the "Displayed" event fire right after the play request,
                // whether or not the video later finishes.
                videoAdsManager.PlayRewardVideo(null, onVideoRewardFinished);
                FarmCubeAnalytics.getInstance().UnityRewardVideo("OutOfHearts");
                AppsFlyerAdsEventTracker tracker = AdsEventCenter.GetInstance().GetTracker<AppsFlyerAdsEventTracker>();
                if(tracker != null){
                    tracker.CustomEvent("UnityAds_RewardedVideo_Displayed"
                                    , "OutOfHeartsPopup");
                }

                break;
            case "buttonRefillFor":
                // The select event is logged before any check, so it fires even when hearts are
                // already full.
                selectAnalyticEventToBeFiredForSelectRefillHeart();
                // Hearts refilled to full while the popup was open: there is nothing to buy.
                if (UserItemHandler.GetInstance().Controller.IsHeartFull())
                {
                    break;
                }
                // A successful spend leads to the refill; a failed one means too little gold and
                // opens the buy-gold popup instead.
                if (GoldStore.SpendGold(goldExpense))
                {
                    if (!UserItemHandler.GetInstance().Controller.IsHeartFull())
                    {
                        selectAnalyticEventToBeFiredForGetRefillHeart();
                        GoldStore.GoldSyncController.reportBuyFullHearts();

                        UserItemHandler.GetInstance().Controller.AddHeart(numberOfHearts);
                        returnData.Add("DID_BUY_HEARTS", "true");
                        closeSelf();
                    }
                }
                else
                {
                    PopupManager.SpawnPopup(PopupType.BuyGoldPopup, null, onBuyGoldDismissed);
                    selectAnalyticEventToBeFiredForViewThisScreenFromEvent();

                    // The buy-gold popup is spawned before the scene load starts.
                    if(pendingRestartMapScene)
                    {
                        M3SceneManager.GetInstance().LoadScene("AdvScene");
                    }
                }

                break;
            case "buttonAskFriend":

                // With a valid session the request goes out at once; otherwise it waits for a
                // login and is sent only if the login succeeds. ViralAction is logged on every
                // press, whatever the outcome.
                if(CYROTO.IsLoggedInWithValidSession)
                {
                    requestHeartsViaFB();
                }
                else
                {
                    
                    LoginHelper.GetInstance().Login((bool success) =>
                    {
                        if(success)
                        {
                            requestHeartsViaFB();
                            if(UnityEngine.Object.FindObjectOfType<FarmGameScene>() != null)
                            {
                                pendingRestartMapScene = true;
                            }
                        }
                    });
                    }
                FarmCubeAnalytics.getInstance().ViralAction(Analytics.ViralActionType.Action_304_RequestHeart);
                break;
            case "buttonBackAll01":
                FarmGameScene gameScene = UnityEngine.Object.FindObjectOfType<FarmGameScene>();

                if (gameScene != null)
                {
                    returnData.Add("DID_BUY_HEARTS", "false");
                    closeSelf();
                }
                else
                {
                    FarmSoundManager.Instance.Play(FCSoundEvent.FCSidePanelOut);
                    closeSelf();
                }

                // Checked after closeSelf, so the starter pack appears as this popup leaves, on
                // both the map and game scene paths.
                if (shouldSpawnStarterPack)
                {
                    spawnStarterPackPopup();
                }

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Yielding 0 defers the visibility change by one frame.
    /// </summary>
    private IEnumerator setVideoButtonVisibility(bool visible)
    {
        // we need to wait a frame after initPopup() to set this
        yield return 0;

        GetButton("videoBtnContainer01.buttonVideo01").visible = visible;
    }
}
