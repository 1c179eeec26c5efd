/*
 * Turns store purchases into queued verification requests, with one subclass per store's body
 * format. The abstract base subscribes to the batcher's events in its constructor and raises them
 * again as VerifyComplete and VerifyFailed. VerifyPurchase unpacks the positional arguments and
 * asks the subclass for a JSON body. It then queues a POST to BackendURL.PurchaseVerify. The Apple
 * variant reads the receipt file and base64-encodes it. The Google Play variant sends the order id
 * and purchase token. The Amazon variant takes the user id from the payload and sets the sandbox
 * flag on debug builds. Each body carries userItemId -1, which the batcher replaces with the real
 * id before sending.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Soomla.Store;
using JsonFx.Json;
using UnityEngine;

namespace NorneRel.Purchase.Soomla
{
    public abstract class AbstractSoomlaVerification : IPurchaseVerifier
    {
        #region IPurchaseVerifier implementation
        public event Action<string> VerifyComplete;
        public event Action<string> VerifyFailed;
        #endregion

        private IPurchaseVerificationBatcher verifiedPurchaseBatcher;

        public AbstractSoomlaVerification(IPurchaseVerificationBatcher verifiedPurchaseBatcher)
        {
            this.verifiedPurchaseBatcher = verifiedPurchaseBatcher;
            verifiedPurchaseBatcher.VerificationComplete += HandleVerificationComplete;
            verifiedPurchaseBatcher.VerificationFailed += HandleVerificationFailed;
        }

        void HandleVerificationFailed (string iapKey)
        {
            if (VerifyFailed != null)
            {
                VerifyFailed.Invoke(iapKey);
            }
        }

        void HandleVerificationComplete (string iapKey)
        {
            if (VerifyComplete != null)
            {
                VerifyComplete.Invoke(iapKey);
            }
        }

        #region IPurchaseVerifier implementation
        public void VerifyPurchase(string productId, params object[] args)
        {
            // Arguments are positional, in the order SoomlaPurchaseSystem passes them: the item,
            // the payload string and the extra dictionary; the string cast throws if the second
            // entry is not a string.
            PurchasableVirtualItem purchasableVirtualItem = args[0] as PurchasableVirtualItem;
            string payload = (string)args[1];
            Dictionary<string, string> extraData = args[2] as Dictionary<string, string>;
            // The body is built when the purchase is queued, so for Apple the receipt is read now
            // and stored in the queue, not read at send time.
            verifiedPurchaseBatcher.AddPurchaseTransaction(BackendURL.PurchaseVerify, productId, GetJSONPurchaseData(productId, purchasableVirtualItem, payload, extraData), IWWW2_HttpMethod.POST);
        }

        public abstract string GetJSONPurchaseData(string productId, PurchasableVirtualItem purchasableVirtualItem, string payload, Dictionary<string, string> extraData);
        #endregion
    }

    public class AppleVerification : AbstractSoomlaVerification
    {
        public AppleVerification(IPurchaseVerificationBatcher verifiedPurchaseBatcher): base(verifiedPurchaseBatcher)
        {
        }

        public override string GetJSONPurchaseData(string productId, PurchasableVirtualItem purchasableVirtualItem, string payload, Dictionary<string, string> extraData)
        {
            // The indexer throws KeyNotFoundException when "receipt" is missing, and nothing here
            // catches it.
            string receiptURL = extraData["receipt"];
            string receiptData = LoadReceipt(receiptURL);

            return new PurchaseData(productId, receiptData).ToJson();
        }

        private string LoadReceipt(string receiptURL)
        {
            receiptURL = receiptURL.Replace("file:///private", string.Empty);
            FileInfo receiptFileInfo = new FileInfo(receiptURL);
            // A missing file gives an empty receipt, and the purchase is still queued with it.
            if (!receiptFileInfo.Exists)
            {
                Debug.LogError("Receipt Data file does not exist at path " + receiptURL);
                return string.Empty;
            }

            try
            {
                FileStream fileStream = File.OpenRead(receiptURL);
                if (fileStream == null)
                {
                    Debug.LogError("Receipt data is null or empty");
                    return string.Empty;
                }

                BinaryReader reader = new BinaryReader(fileStream);
                // Reads the whole file in one call and returns it as base64 text.
                byte[] receiptData = reader.ReadBytes((int)fileStream.Length);
                return System.Convert.ToBase64String(receiptData);
            }
            catch (Exception e)
            {
                Debug.LogError("Cannot Load Receipt Data :" + e);
                return string.Empty;
            }
        }

        /// <summary>
        /// JsonWriter serializes these public fields, so their names are the keys of the request
        /// body.
        /// </summary>
        private class PurchaseData: IJsonSerializable
        {
            public int userItemId;
            public string receiptData;
            public string productId;

            public PurchaseData(string productId, string receiptData)
            {
                // -1 is the placeholder that the batcher swaps for the user item id.
                this.userItemId = -1;
                this.productId = productId;
                this.receiptData = receiptData;
            }

            public PurchaseData(int userItemId, string productId, string receiptData)
            {
                this.userItemId = userItemId;
                this.productId = productId;
                this.receiptData = receiptData;
            }

            public string ToJson()
            {
                return JsonWriter.Serialize(this);
            }
        }
    }

    public class GooglePlayVerification : AbstractSoomlaVerification
    {
        public GooglePlayVerification(IPurchaseVerificationBatcher verifiedPurchaseBatcher): base(verifiedPurchaseBatcher)
        {
        }

        public override string GetJSONPurchaseData(string productId, PurchasableVirtualItem purchasableVirtualItem, string payload, Dictionary<string, string> extraData)
        { 
            // Both keys must be present; a missing one throws KeyNotFoundException.
            string orderId = extraData["orderId"];
            string purchaseToken = extraData["purchaseToken"];
            return new PurchaseData(productId, orderId, purchaseToken).ToJson();
        }
        private class PurchaseData: IJsonSerializable
        {
            public int userItemId;
            public string productId;
            public string orderId;
            public string purchaseToken;

            public PurchaseData(string productId, string orderId, string purchaseToken)
            {
                this.userItemId = -1;
                this.productId = productId;
                this.orderId = orderId;
                this.purchaseToken = purchaseToken;
            }

            public PurchaseData(int userItemId, string productId, string orderId, string purchaseToken)
            {
                this.userItemId = userItemId;
                this.productId = productId;
                this.orderId = orderId;
                this.purchaseToken = purchaseToken;
            }

            public string ToJson()
            {
                return JsonWriter.Serialize(this);
            }
        }
    }

    public class AmazonVerification : AbstractSoomlaVerification
    {
        public AmazonVerification(IPurchaseVerificationBatcher verifiedPurchaseBatcher): base(verifiedPurchaseBatcher)
        {
        }

        public override string GetJSONPurchaseData(string productId, PurchasableVirtualItem purchasableVirtualItem, string payload, Dictionary<string, string> extraData)
        {
            string purchaseToken = extraData["purchaseToken"];
            // Splits on "#PL#" and takes the second piece as the user id, so "abc#PL#u42" gives
            // "u42"; without the marker the user id is empty.
            string[] parse = payload.Split(new string[] { "#PL#" }, System.StringSplitOptions.None);
            string userId = parse.Length > 1 ? parse[1] : string.Empty;
            // The purchase token is sent as receiptId, and sandbox is true on debug builds.
            return new PurchaseData(userId, productId, purchaseToken, Debug.isDebugBuild).ToJson();
        }
            
        private class PurchaseData: IJsonSerializable
        {
            public int userItemId;
            public string amazonUserId;
            public string productId;
            public string receiptId;
            public bool sandbox;

            public PurchaseData(string amazonUserId, string productId, string receiptId, bool sandbox)
            {
                this.userItemId = -1;
                this.amazonUserId = amazonUserId;
                this.productId = productId;
                this.receiptId = receiptId;
                this.sandbox = sandbox;
            }

            /// <summary>
            /// This constructor leaves sandbox at its default of false.
            /// </summary>
            public PurchaseData(string userId, int userItemId, string productId, string receiptId)
            {
                this.userItemId = userItemId;
                this.amazonUserId = userId;
                this.productId = productId;
                this.receiptId = receiptId;
            }

            public string ToJson()
            {
                return JsonWriter.Serialize(this);
            }
        }
    }
}
