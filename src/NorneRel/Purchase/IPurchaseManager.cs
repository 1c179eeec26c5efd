using System;
using System.Collections.Generic;

namespace NorneRel.Purchase
{
        /// <summary>
        /// This class allows for the integration of IAP Android via Google IAB V3 or the iOS IAP store kit.
        /// </summary>
        public interface IPurchaseManager
        {
                #region Events

                /// <summary>
                /// Called when the store is initialized.
                /// </summary>
                event Action InitComplete;

                /// <summary>
                /// Called when the store fails to initialize.
                /// </summary>
                event Action InitFailed;

                /// <summary>
                /// Called when the purchase is complete.
                /// 
                /// The calling function will be passed the productIndetifier of the successful purchase.
                /// This does not mean, however, that the purchase has been verified, it simply means that
                /// the IAP process has been completed without failure.
                /// </summary>
                event Action<string> PurchaseComplete;

                /// <summary>
                /// Called when the purchase fails. This may happen when a user cancels the transaction or when an error
                /// occurs during purchase.
                /// </summary>
                event Action<string> PurchaseFailed;

                #endregion

                #region Public methods

                /// <summary>
                /// This starts off the initialization of the purchase system, whether it be the ios store kit or the Google IAB V3
                /// for Android. 
                /// </summary>
                void Init(IPurchaseSystem purchaseSystem, IEnumerable<IItemData> itemDataList);

                /// <summary>
                /// This is the method that is called when it is time to actually attempt the purchase of an item.
                /// </summary>
                /// <param name="itemKey">
                /// The name of the item to purchase.
                /// </param>
                void PurchaseItem(string itemKey);

                /// <summary>
                /// Looks up the price of an item by its game-side ItemKey, the same key that
                /// PurchaseItem takes, and not by the store's IAPKey. The manager must translate
                /// that key through the IItemData list it received in Init before asking the
                /// purchase system. The returned string is left unparsed, so callers should show it
                /// as it arrives rather than compute with it or compare it as a number.
                /// </summary>
                string GetProductPrice(string itemKey);

                #endregion
        }
}
