/*
 * Keeps a per-user queue of purchase verification requests in PlayerPrefs and sends them one at a
 * time. Init loads the queue and starts sending. AddPurchaseTransaction appends an entry, saves
 * and starts sending if nothing is running. BatchSend sends the head entry. On success or HTTP 400
 * it raises VerificationComplete, removes the entry, saves and sends the next. On any other
 * failure it raises VerificationFailed and stops, leaving the entry at the head for the next
 * start. BatchingComplete is raised whenever a run stops.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


namespace NorneRel.Purchase
{
    public class PurchaseVerificationBatcher : IPurchaseVerificationBatcher
    {
        public event Action<string> VerificationComplete;
        public event Action<string> VerificationFailed;
        public event Action BatchingComplete;

        private List<BatchData> batchData;
        private IBackendHandler backendHandler;
        /// <summary>
        /// True while a send chain is running; StartBatch checks it so only one request is in
        /// flight at a time.
        /// </summary>
        private bool batchStarted;

        private void BatchSend()
        {
            if (batchData.Count > 0)
            {
                // Replaces every "-1" in the stored body with the current user item id; the
                // verification payloads serialize userItemId as -1 for this.
                batchData[0].verificationBody = batchData[0].verificationBody.Replace("-1", backendHandler.GetUserItemID());
                // With args the URL is a format string, so "verify/{0}" with ["7"] becomes
                // "verify/7"; a null args uses the URL as it is.
                backendHandler.MakeBackendRequest(batchData[0].args == null ? batchData[0].url : string.Format(batchData[0].url, batchData[0].args), (result) =>
                {
                    // A 400 response also counts as finished, so that entry is removed and not
                    // sent again.
                    if (result.Success || result.StatusCode == System.Net.HttpStatusCode.BadRequest)
                    {
                        if (VerificationComplete != null)
                        {
                            VerificationComplete.Invoke(batchData[0].productId);
                        }
                        batchData.RemoveAt(0);
                        SaveBatchData();
                        BatchSend();
                    }
                    else
                    {
                        if (VerificationFailed != null)
                        {
                            VerificationFailed.Invoke(batchData[0].productId);
                        }
                        // The flag is cleared so a later Init or AddPurchaseTransaction restarts
                        // from the entry that failed.
                        batchStarted = false;
                        if (BatchingComplete != null)
                        {
                            BatchingComplete.Invoke();
                        }
                    }
                }, batchData[0].verificationBody, batchData[0].httpMethod);
            }
            else
            {
                batchStarted = false;
                if (BatchingComplete != null)
                {
                    BatchingComplete.Invoke();
                }
            }
        }

        private void StartBatch()
        {
            if (!batchStarted)
            {
                batchStarted = true;
                BatchSend();
            }
        }

        #region IPurchaseVerificationBatcher implementation
        private void LoadBatchData()
        {
            // The key is "{userID}_{userItemID}_Purchases", so each user has a separate queue; the
            // "[]" default gives an empty list for a new user.
            batchData = new List<BatchData>(JsonFx.Json.JsonReader.Deserialize<BatchData[]>(UnityEngine.PlayerPrefs.GetString(string.Format("{0}_{1}_Purchases", backendHandler.GetUserID(), backendHandler.GetUserItemID()), "[]")));
        }

        public void SaveBatchData()
        {
            string jsonString = JsonFx.Json.JsonWriter.Serialize(batchData.ToArray());
            UnityEngine.PlayerPrefs.SetString(string.Format("{0}_{1}_Purchases", backendHandler.GetUserID(), backendHandler.GetUserItemID()), jsonString);
        }

        public void Init(IBackendHandler backendHandler)
        {
            this.backendHandler = backendHandler;
            LoadBatchData();
            batchStarted = false;
            // The flag is reset before starting, so entries saved in an earlier session are sent
            // again.
            StartBatch();
        }

        public void AddPurchaseTransaction(string url, string productId, string verificationBody, IWWW2_HttpMethod httpMethod, string[] args = null)
        {
            // Needs Init to have run first, because batchData is only created by LoadBatchData.
            batchData.Add(new BatchData { url = url, productId = productId, verificationBody = verificationBody, httpMethod = httpMethod, args = args });
            SaveBatchData();
            StartBatch();
        }
        #endregion

        #region BatchData class
        /// <summary>
        /// Fields are public so JsonFx can serialize the queue into PlayerPrefs and read it back.
        /// </summary>
        private class BatchData
        {
            public string productId;
            public string url;
            public string verificationBody;
            public string[] args;
            public IWWW2_HttpMethod httpMethod;
        }
        #endregion
    }
}
