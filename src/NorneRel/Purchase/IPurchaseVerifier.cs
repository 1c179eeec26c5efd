using System;

namespace NorneRel.Purchase
{
	/// <summary>
	/// This interface is used to verify a purchase. 
	/// </summary>
	public interface IPurchaseVerifier
	{
                #region Events

                /// <summary>
                /// Called when the item being purchased is verified as successful.
                /// </summary>
                event Action<string> VerifyComplete;

                /// <summary>
                /// Called when the purchase fails to verify.
                /// </summary>
                event Action<string> VerifyFailed;

                #endregion

                #region Public methods

                /// <summary>
                /// Verifies the purchase.
                /// </summary>
                void VerifyPurchase(string productId, params object[] args);

                #endregion
        }
}
