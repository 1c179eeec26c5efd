using System.Collections.Generic;

/// <summary>
/// The gold shop: five gold packs bought through the store. It returns GOLD_PURCHASED, the gold
/// bought ("0" when nothing was), so the caller can retry what needed the gold.
/// </summary>
public class BuyGoldPopup : SwfPopup
{
    private static readonly string[] PRODUCT_IDS = { "farm.currency.15", "farm.currency.50", "farm.currency.210", "farm.currency.560", "farm.currency.1200" };

    private string pendingProductId;

    public override void DidBecomeActive()
    {
        base.DidBecomeActive();
        returnData["GOLD_PURCHASED"] = "0";
    }

    protected override void InitPopup()
    {
        // Prices are shown as the store states them, once it has told them.
        for (int index = 0; index < PRODUCT_IDS.Length; index++)
        {
            string price = GoldStore.GetProductPrice(PRODUCT_IDS[index]);
            if (price != null)
            {
                SetTextField("goldPack0" + (index + 1) + ".txtPrice", price, null);
            }
        }
    }

    public override void OnAndroidBack()
    {
        close();
    }

    protected override void handleClick(string buttonName)
    {
        if (buttonName.StartsWith("buttonGoldPack0"))
        {
            buy(PRODUCT_IDS[int.Parse(buttonName.Substring("buttonGoldPack0".Length)) - 1]);
        }
        else if (buttonName == "buttonBackAll01")
        {
            close();
        }
    }

    private void buy(string productId)
    {
        pendingProductId = productId;
        FarmCubeAnalytics.getInstance().SelectGold(productId);
        if (!GoldStore.Purchase(productId, onPurchaseDone))
        {
            PopupManager.SpawnPopup(PopupType.BuyGoldReconnectPopup, null, onReconnectDismissed);
        }
    }

    /// <summary>
    /// The store's answer: the gold added, 0 when the purchase was cancelled.
    /// </summary>
    private void onPurchaseDone(int amount)
    {
        if (amount == 0)
        {
            return;
        }

        Analytics.ScreenType fromScreen = UnityEngine.Object.FindObjectOfType<FarmGameScene>() != null ? Analytics.ScreenType.GameScreen : Analytics.ScreenType.MapScreen;
        FarmCubeAnalytics.getInstance().GetGold(pendingProductId, amount, fromScreen);
        returnData["GOLD_PURCHASED"] = amount.ToString();
        closeSelf("transitionOut");
        PopupManager.SpawnPopup(PopupType.GoldBuyingConfirmationPopup, amount, null);
    }

    private void onReconnectDismissed(SwfPopup popup, Dictionary<string, string> reconnectData)
    {
        if (reconnectData.ContainsKey("RETRY") && reconnectData["RETRY"] == "true")
        {
            buy(pendingProductId);
        }
    }

    private void close()
    {
        FarmSoundManager.Instance.Play(FCSoundEvent.FCSidePanelOut);
        closeSelf("transitionOut");
    }
}
