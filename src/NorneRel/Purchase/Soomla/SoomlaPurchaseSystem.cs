/*
 * Connects the Soomla store to IPurchaseSystem. Init builds store assets from the item data,
 * subscribes to five StoreEvents and initializes the store. Once the store is ready, the currency
 * packs are cached, a market details refresh is requested and InitComplete is raised. The refresh
 * result fills the product-id map that prices come from. PurchaseItem finds a currency pack by IAP
 * key and buys it through StoreInventory. A completed market purchase is handed to the verifier,
 * if one is set, and PurchaseComplete is raised at once. Whether the cached pack list is null
 * tells init errors apart from purchase errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Soomla.Store;

namespace NorneRel.Purchase.Soomla
{
    public class SoomlaPurchaseSystem : IPurchaseSystem
    {
        #region IPurchaseSystem implementation
        public event Action InitComplete;
        public event Action InitFailed;
        public event Action<string> PurchaseComplete;
        public event Action<string> PurchaseFailed;
        #endregion

        /// <summary>
        /// Null from Init until the store reports it is initialized; OnUnexpectedErrorInStore
        /// depends on this.
        /// </summary>
        private List<VirtualCurrencyPack> virtualCurrencyPacks;
        private Dictionary<string, MarketItem> marketItemDict;

        private IPurchaseVerifier purchaseVerifier;

        private void OnMarketPurchase(PurchasableVirtualItem virtualItem, string payload, Dictionary<string, string> extra)
        {
            if (purchaseVerifier != null)
            {
                // Verification is only queued here, and PurchaseComplete fires right after, before
                // any verification result; the "as" cast gives null for any purchase type other
                // than PurchaseWithMarket.
                purchaseVerifier.VerifyPurchase((virtualItem.PurchaseType as PurchaseWithMarket).MarketItem.ProductId, new object[] { virtualItem, payload, extra });
            }
            if (PurchaseComplete != null)
            {
                PurchaseComplete((virtualItem.PurchaseType as PurchaseWithMarket).MarketItem.ProductId);
            }
        }

        private void OnMarketPurchaseCanceled(PurchasableVirtualItem virtualItem)
        {
            if (PurchaseFailed != null)
            {
                PurchaseFailed((virtualItem.PurchaseType as PurchaseWithMarket).MarketItem.ProductId);
            }
        }

        private void OnMarketItemsRefreshFinished(List<MarketItem> itemList)
        {
            // The map is rebuilt from scratch on each refresh; Dictionary.Add throws if two items
            // share a product id.
            marketItemDict.Clear();
            foreach (MarketItem item in itemList)
            {
                marketItemDict.Add(item.ProductId, item);
            }
            virtualCurrencyPacks = StoreInfo.CurrencyPacks;
        }

        private void OnSoomlaStoreInitialized()
        {
            virtualCurrencyPacks = StoreInfo.CurrencyPacks;
            SoomlaStore.RefreshMarketItemsDetails();
            if (InitComplete != null)
            {
                InitComplete();
            }
        }

        private void OnUnexpectedErrorInStore(string message)
        {
            // Before store init an error means init failed; after it, the error message is passed
            // in place of a product id.
            if (virtualCurrencyPacks == null)
            {
                if (InitFailed != null)
                {
                    InitFailed();
                }
            }
            else
            {
                if (PurchaseFailed != null)
                {
                    PurchaseFailed(message);
                }
            }
        }

        #region IPurchaseSystem implementation
        public void Init(IEnumerable<IItemData> itemDataList)
        {
            DummyStoreAssets dummyStoreAssets = new DummyStoreAssets(itemDataList);
            marketItemDict = new Dictionary<string, MarketItem>();
            virtualCurrencyPacks = null;
            // Each Init call adds one more subscription to every event, so handlers run once per
            // Init call.
            StoreEvents.OnMarketPurchase += OnMarketPurchase;
            StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCanceled;
            StoreEvents.OnMarketItemsRefreshFinished += OnMarketItemsRefreshFinished;
            StoreEvents.OnSoomlaStoreInitialized += OnSoomlaStoreInitialized;
            StoreEvents.OnUnexpectedErrorInStore += OnUnexpectedErrorInStore;
            global::Soomla.Store.SoomlaStore.Initialize(dummyStoreAssets);
        }

        public void PurchaseItem(string iapKey)
        {
            // Only currency packs are searched, so only consumable items can be bought; for any
            // other key Find returns null and reading ItemId throws.
            VirtualCurrencyPack vcPack = virtualCurrencyPacks.Find(delegate(VirtualCurrencyPack item)
                {
                    return (((PurchasableVirtualItem)item).PurchaseType as PurchaseWithMarket).MarketItem.ProductId.Equals(iapKey);
                });
            StoreInventory.BuyItem(vcPack.ItemId);
        }

        public void SetPurchaseVerifier(IPurchaseVerifier purchaseVerifier)
        {
            this.purchaseVerifier = purchaseVerifier;
        }

        public string GetProductPrice(string iapKey)
        {
            // Throws KeyNotFoundException until a market refresh has added the product.
            return marketItemDict[iapKey].MarketPriceAndCurrency;
        }
        #endregion

        /// <summary>
        /// Converts item data into Soomla assets: consumable items become currency packs of one
        /// shared currency, and all others become lifetime goods.
        /// </summary>
        private class DummyStoreAssets: IStoreAssets
        {
            private int currentVersion;
            private VirtualCurrency[] virtualCurrency;
            private List<VirtualCurrencyPack> virtualCurrencyPacks;
            private List<VirtualGood> virtualGoods;

            public DummyStoreAssets(IEnumerable<IItemData> itemDataList)
            {
                // Takes the stored version and saves it plus one, so each construction reports a
                // new version; with 3 stored, GetVersion returns 3 and 4 is saved.
                IncrementVersionHack();
                virtualCurrency = new VirtualCurrency[]
                {
                    new VirtualCurrency(
                        "IAPCurrency",
                        "",
                        "currency_iap"
                    )
                };
                virtualCurrencyPacks = new List<VirtualCurrencyPack>();
                virtualGoods = new List<VirtualGood>();
                foreach (IItemData item in itemDataList)
                {
                    if (item.IsConsumable)
                    {
                        // Each pack grants item.Quantity of the shared currency and is bought
                        // through the market under item.IAPKey.
                        VirtualCurrencyPack vcPackGold = new VirtualCurrencyPack(
                            item.Name,                                   // name
                            "",                                                   // description
                            item.ItemKey,                                                  // item id
                            item.Quantity,                                                   // number of currency
                            virtualCurrency[0].ID, // the currency associated with this pack
                            new PurchaseWithMarket(item.IAPKey, item.DefaultPrice)// the way this pack can be purchased
                        );

                        virtualCurrencyPacks.Add(vcPackGold);
                    }
                    else
                    {
                        LifetimeVG testVGLifetime = new LifetimeVG(
                            item.Name,                                    // name
                            "",                                                  // description
                            item.ItemKey,                                        // item id
                            new PurchaseWithMarket(item.IAPKey, item.DefaultPrice)   // the way this virtual good is purchased
                        );
                        virtualGoods.Add(testVGLifetime);
                    }
                }
            }

            private void IncrementVersionHack()
            {
                currentVersion = PlayerPrefs.GetInt("Soomla/Version", 0);
                PlayerPrefs.SetInt("Soomla/Version", currentVersion + 1);
                PlayerPrefs.Save();
            }
            #region IStoreAssets implementation
            public int GetVersion()
            {
                return currentVersion;
            }

            public VirtualCurrency[] GetCurrencies()
            {
                return virtualCurrency;
            }

            public VirtualGood[] GetGoods()
            {
                return new VirtualGood[0];
            }

            public VirtualCurrencyPack[] GetCurrencyPacks()
            {
                return virtualCurrencyPacks.ToArray();
            }

            public VirtualCategory[] GetCategories()
            {
                return new VirtualCategory[0];
            }
            #endregion
        }
    }
}
