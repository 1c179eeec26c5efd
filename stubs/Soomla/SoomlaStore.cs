// Stand-in for Soomla Store's runtime (namespace Soomla.Store): SoomlaStore, StoreInfo,
// StoreInventory and StoreEvents. No platform store exists headless: initializing keeps the
// game's currency packs, refreshing prices each pack at its declared price in dollars, and every
// purchase is cancelled (unpaid). Only a test may set SoomlaStore.TestPurchasesSucceed, which makes
// purchases go through as paid market purchases.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Soomla.Store
{
    public static class SoomlaStore
    {
        /// <summary>For tests only: when true, BuyItem reports a paid market purchase instead of a
        /// cancelled one. Nothing in the program sets it.</summary>
        public static bool TestPurchasesSucceed;

        public static void Initialize(IStoreAssets storeAssets)
        {
            StoreInfo.CurrencyPacks = new List<VirtualCurrencyPack>(storeAssets.GetCurrencyPacks());
            StoreEvents.OnSoomlaStoreInitialized();
        }

        public static void RefreshMarketItemsDetails()
        {
            var marketItems = new List<MarketItem>();
            foreach (VirtualCurrencyPack pack in StoreInfo.CurrencyPacks)
            {
                MarketItem item = ((PurchaseWithMarket)pack.PurchaseType).MarketItem;
                item.MarketPriceAndCurrency = "$" + item.Price.ToString("0.00", CultureInfo.InvariantCulture);
                marketItems.Add(item);
            }
            StoreEvents.OnMarketItemsRefreshFinished(marketItems);
        }
    }

    public static class StoreInfo
    {
        public static List<VirtualCurrencyPack> CurrencyPacks = new List<VirtualCurrencyPack>();
    }

    public static class StoreInventory
    {
        static int orders;

        public static void BuyItem(string itemId)
        {
            PurchasableVirtualItem item = StoreInfo.CurrencyPacks.Find(pack => pack.ItemId == itemId);
            if (!SoomlaStore.TestPurchasesSucceed)
            {
                StoreEvents.OnMarketPurchaseCancelled(item);
                return;
            }
            orders++;
            var extra = new Dictionary<string, string>
            {
                { "orderId", "test-order-" + orders },
                { "purchaseToken", "test-token-" + orders }
            };
            StoreEvents.OnMarketPurchase(item, "", extra);
        }
    }

    public static class StoreEvents
    {
        public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
        public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled = delegate { };
        public static Action<List<MarketItem>> OnMarketItemsRefreshFinished = delegate { };
        public static Action OnSoomlaStoreInitialized = delegate { };
        public static Action<string> OnUnexpectedErrorInStore = delegate { };
    }
}
