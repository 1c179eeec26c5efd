using System;

namespace NorneRel.Purchase
{
	/// <summary>
	/// This batcher keeps track of all the bather data and is used to send the batched data to the server all at one time.
	/// </summary>
	public interface IPurchaseVerificationBatcher
	{
                #region Events

                /// <summary>
                /// Called when the verification of a purchase is complete in general.This is only called for one purchase, whether
                /// it verified or not.Data loss will occur if this event is continued to be used once the batch system has been enabled.
                /// </summary>
                event Action<string> VerificationComplete;

                /// <summary>
                /// Called when the verification has failed in general. Data loss will occur if this event is continued to be used once
                /// the batch system has been enabled.
                /// </summary>
                event Action<string> VerificationFailed;

                /// <summary>
                /// This event is called when the batch has completed batching. Sends gathered data to server.
                /// </summary>
                event Action BatchingComplete;

                #endregion

                #region Public methods

                /// <summary>
                /// Initializes this instance.
                /// </summary>
                void Init(IBackendHandler backendHandler);

                /// <summary>
                /// This adds a new purchase transaction to the list of batch data.
                /// </summary>
                /// <param name="url">The baseURL/game/gameType/purchases endpoint.</param>
                /// <param name="productId">The item purchased.</param>
                /// <param name="verificationBody">Dictionary that maps an API key to a value.</param>
                /// <param name="httpMethod">The HTTP request method.</param>
                /// <param name="args">
                /// The args specific to your implementation. For simplicity, supply in the order of signature, priceMicros, currencyCode.
                /// Signature is needed for verification on the server, while the other 2 are only used for logging purposes.
                /// </param>
                void AddPurchaseTransaction(string url, string productId, string verificationBody, IWWW2_HttpMethod httpMethod, string[] args = null);

                #endregion
        }
}
