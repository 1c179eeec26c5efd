using System;
using System.Collections.Generic;
using Soomla.Store;

/// <summary>
/// The gold shop: five gold packs bought through the store. It returns GOLD_PURCHASED, the gold
/// bought ("0" when nothing was), so the caller can retry what needed the gold.
/// </summary>
public class BuyGoldPopup : SwfPopup
{
    private static readonly string[] PRODUCT_IDS = { "farm.currency.15", "farm.currency.50", "farm.currency.210", "farm.currency.560", "farm.currency.1200" };

    private string pendingProductId;

    /// <summary>
    /// Buys a store pack: done gets the gold it added once the store reports it paid, 0 when the
    /// buy is cancelled or fails. Returns false, calling nothing, when the store does not offer the
    /// pack (it could not be reached).
    /// </summary>
    public static bool Purchase(string productId, Action<int> done)
    {
        VirtualCurrencyPack pack = StoreInfo.CurrencyPacks.Find(p => p.ItemId == productId);
        if (pack == null)
        {
            return false;
        }

        Action<PurchasableVirtualItem, string, Dictionary<string, string>> paid = null;
        Action<PurchasableVirtualItem> cancelled = null;
        Action<string> failed = null;
        Action<int> finish = amount =>
        {
            StoreEvents.OnMarketPurchase -= paid;
            StoreEvents.OnMarketPurchaseCancelled -= cancelled;
            StoreEvents.OnUnexpectedErrorInStore -= failed;
            done(amount);
        };
        paid = (item, payload, extra) => { if (item == pack) finish(new FCStoreAssets().GetGoldAmount(productId)); };
        cancelled = item => { if (item == pack) finish(0); };
        failed = message => finish(0);
        StoreEvents.OnMarketPurchase += paid;
        StoreEvents.OnMarketPurchaseCancelled += cancelled;
        StoreEvents.OnUnexpectedErrorInStore += failed;

        StoreInventory.BuyItem(productId);
        return true;
    }

    public override void DidBecomeActive()
    {
        base.DidBecomeActive();
        returnData["GOLD_PURCHASED"] = "0";
    }

    protected override void InitPopup()
    {
        // Prices are shown as the store states them, once it has told them.
        foreach (VirtualCurrencyPack pack in StoreInfo.CurrencyPacks)
        {
            int index = Array.IndexOf(PRODUCT_IDS, pack.ItemId);
            string price = ((PurchaseWithMarket)pack.PurchaseType).MarketItem.MarketPriceAndCurrency;
            if (index >= 0 && price != null)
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
        if (!Purchase(productId, onPurchaseDone))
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
