using System;
using System.Collections.Generic;

/// <summary>
/// The starter-pack offer with its countdown. Buying goes through the store, which adds the pack's
/// gold; only a paid purchase completes the bundle. LAST_VISIT = "true" is returned when the offer
/// is over (bought, or shown after it ran out), so the map takes its button away.
/// </summary>
public class StarterPackPopup : SwfPopup
{
    private const BundleEventData.BundleType BUNDLE = BundleEventData.BundleType.StarterPack;

    protected override void InitPopup()
    {
        if (BundlePackageManager.GetTimeDifferentFromStartTime(BUNDLE) < TimeSpan.Zero)
        {
            // Shown after the offer ran out: this is its last visit.
            BundlePackageManager.CheckTimeAndUpdateStatus(BUNDLE, true);
            returnData["LAST_VISIT"] = "true";
        }
        updateTimer();
    }

    protected override void Update()
    {
        base.Update();
        if (IsLoaded)
        {
            updateTimer();
        }
    }

    public override void OnAndroidBack()
    {
        close();
    }

    protected override void handleClick(string buttonName)
    {
        switch (buttonName)
        {
            case "buttonBuy01":
                buy();
                break;
            case "buttonClose":
                close();
                break;
        }
    }

    private void buy()
    {
        if (!GoldStore.Purchase(BundlePackageManager.GetExistBundleFromType(BUNDLE).ProductId, onPurchaseDone))
        {
            PopupManager.SpawnPopup(PopupType.BuyGoldReconnectPopup, null, onReconnectDismissed);
        }
    }

    /// <summary>
    /// The store's answer: the gold the pack added, 0 when the purchase was cancelled.
    /// </summary>
    private void onPurchaseDone(int amount)
    {
        if (amount == 0)
        {
            return;
        }

        FarmCubeAnalytics.getInstance().StarterPackEvents(FarmCubeAnalytics.StaterPackActionType.Get, BundlePackageManager.GetTimeDifferentFromStartTime(BUNDLE), UserItemHandler.GetInstance().Controller.Hearts);
        BundlePackageManager.PurchaseBundle(BUNDLE);
        returnData["LAST_VISIT"] = "true";
        closeSelf("transitionOut");
    }

    private void onReconnectDismissed(SwfPopup popup, Dictionary<string, string> reconnectData)
    {
        if (reconnectData.ContainsKey("RETRY") && reconnectData["RETRY"] == "true")
        {
            buy();
        }
    }

    private void close()
    {
        FarmCubeAnalytics.getInstance().StarterPackEvents(FarmCubeAnalytics.StaterPackActionType.Close, BundlePackageManager.GetTimeDifferentFromStartTime(BUNDLE), UserItemHandler.GetInstance().Controller.Hearts);
        closeSelf("transitionOut");
    }

    private void updateTimer()
    {
        TimeSpan timeLeft = BundlePackageManager.GetTimeDifferentFromStartTime(BUNDLE);
        if (timeLeft < TimeSpan.Zero)
        {
            timeLeft = TimeSpan.Zero;
        }
        SetTextField("offerTimer01.txtTimerHours", ((int)timeLeft.TotalHours).ToString("00"), null);
        SetTextField("offerTimer01.txtTimerMinutes", timeLeft.Minutes.ToString("00"), null);
        SetTextField("offerTimer01.txtTimerSeconds", timeLeft.Seconds.ToString("00"), null);
    }
}
