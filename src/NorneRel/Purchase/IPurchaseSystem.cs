using System;
using System.Collections.Generic;

namespace NorneRel.Purchase
{
        /// <summary>
	/// This interface defines a platform (e.g. iOS, Windows Store, Google, etc) purchase system. 
	/// </summary>
	public interface IPurchaseSystem
	{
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

                /// <summary>
                /// This starts off the initialization of the purchase system, whether it be the IOS store kit or the Google IAB V3
                /// for Android. 
                /// </summary>
                void Init(IEnumerable<IItemData> itemDataList);

                /// <summary>
                /// This is the method that is called when it is time to actually attempt the purchase of an item.
                /// </summary>
                /// <param name="iapKey">
                /// The key that is used to index all IAP keys used in the store.
                /// </param>
                void PurchaseItem(string iapKey);

		/// <summary>
		/// Sets the delegate that is used to verify the purchase.
		/// </summary>
		void SetPurchaseVerifier(IPurchaseVerifier purchaseVerifier);
                
               /// <summary>
               /// Looks up the price by iapKey, the store-side key, unlike the manager's method of
               /// the same name, which takes the game's ItemKey. Passing an ItemKey here instead
               /// would fail to match any product the store knows. The value comes back as a
               /// string, so any currency symbol or formatting the implementation includes stays in
               /// it and must not be parsed as a plain number.
               /// </summary>
               string GetProductPrice(string iapKey);
        }
}
