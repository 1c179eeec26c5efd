using System;
using UnityEngine;

namespace NorneRel.Data
{
    /// <summary>
    /// Defines the type of sync mode to use for the sync process.
    /// </summary>
    [Flags]
    public enum SyncMode
    {
        NONE        = 0,
        OFFLINE     = 1,
        /// <summary>
        /// Each mode is its own bit, so BOTH is 3 and tests such as (mode &amp; ONLINE) != 0 hold
        /// for ONLINE and BOTH alike.
        /// </summary>
        ONLINE      = 1 << 1,
        BOTH        = ONLINE | OFFLINE
    }

    /// <summary>
    /// Defines the list of possible server response errors when sending a sync request to the server.
    /// </summary>
    public enum ResponseError
    {
        MissingToken,
        InvalidToken,
        UnknownGame,
        MissingOperations,
        InvalidOperation,
        MissingRevision,
        InvalidRevision,
        /// <summary>
        /// A revision that is present and well formed, but is not the newest one the server holds.
        /// </summary>
        StaleRevision,
        UnknownError
    }

    /// <summary>
    /// Keeps each module in the account's local files, and, once a backend is given and a pull has
    /// set the revision, in the data center's key-value store, which it pulls from and pushes to
    /// the server. Without a backend every module stays in its local file.
    /// </summary>
    public class SyncController : ISyncController
    {
        public event Action<ISyncRequest> SyncedToServer;
        public event Action<ISyncRequest> SyncedFromServer;

        private ILocalStorage storage;
        private IBackendHandler backendHandler;
        private IDataCenter dataCenter;

        public SyncController(ILocalStorage storage, IBackendHandler backendHandler)
        {
            this.storage = storage;
            this.backendHandler = backendHandler;
        }

        /// <summary>
        /// A pull through the backend has set the revision.
        /// </summary>
        private bool IsOnline
        {
            get { return dataCenter.GetRevision() != -1; }
        }

        /// <summary>
        /// The OFFLINE bit, or no server yet, writes the local file; the ONLINE bit with a server
        /// updates the key-value store and queues the operations for the next push.
        /// </summary>
        public void MakeSaveRequest(IDataModule module)
        {
            bool saved = true;
            SyncMode mode = module.GetSyncMode();

            if ((mode & SyncMode.OFFLINE) != 0 || !IsOnline)
            {
                saved = storage.SaveUserData(module.Serialize(), module.GetLocalPath());
            }
            if ((mode & SyncMode.ONLINE) != 0 && IsOnline)
            {
                IOperationRequest[] operations = module.GenerateOperations();
                dataCenter.UpdateKV(operations);
                dataCenter.QueueForBatchPost(operations);
            }

            module.OnSaveComplete(saved);
        }

        /// <summary>
        /// An ONLINE-only module reads the key-value store when online; every other module reads its
        /// local file (defaults when there is none). Server data reaches the others through the data
        /// center's merges and transfers.
        /// </summary>
        public void MakeLoadRequest(IDataModule module)
        {
            bool loaded = true;
            SyncMode mode = module.GetSyncMode();

            if (mode == SyncMode.ONLINE && IsOnline)
            {
                module.LoadFromKV();
            }
            else
            {
                string data = storage.LoadData(module.GetLocalPath());
                loaded = !string.IsNullOrEmpty(data);
                try
                {
                    module.Deserialize(data);
                }
                catch (Exception e)
                {
                    Debug.LogError("SyncController.MakeLoadRequest | could not read '" + module.GetLocalPath() + "': " + e.Message);
                    module.GenerateDefaultData();
                    loaded = false;
                }
            }

            module.OnLoadComplete(loaded);
        }

        public void SyncFromServer()
        {
            new SyncRequest(backendHandler, BackendURL.UserData, null, IWWW2_HttpMethod.GET, request =>
            {
                if (SyncedFromServer != null)
                {
                    SyncedFromServer(request);
                }
            }).Sync();
        }

        public void SyncToServer(string operations)
        {
            new SyncRequest(backendHandler, BackendURL.UserData, operations, IWWW2_HttpMethod.POST, request =>
            {
                if (SyncedToServer != null)
                {
                    SyncedToServer(request);
                }
            }).Sync();
        }

        public void Dispose()
        {
            SyncedToServer = null;
            SyncedFromServer = null;
            storage = null;
            backendHandler = null;
            dataCenter = null;
        }

        public void SetDataCenterReference(IDataCenter dataCenter)
        {
            this.dataCenter = dataCenter;
        }

        /// <summary>
        /// One exchange with the server's data resource.
        /// </summary>
        private class SyncRequest : ISyncRequest
        {
            private IBackendHandler backendHandler;
            private string url;
            private string body;
            private IWWW2_HttpMethod method;

            public SyncRequest(IBackendHandler backendHandler, string url, string body, IWWW2_HttpMethod method, Action<ISyncRequest> onComplete)
            {
                this.backendHandler = backendHandler;
                this.url = url;
                this.body = body;
                this.method = method;
                OnComplete = onComplete;
                ModuleID = string.Empty;
                Result = string.Empty;
            }

            public bool Successful { get; private set; }

            public string Result { get; private set; }

            public string ModuleID { get; private set; }

            public Action<ISyncRequest> OnComplete { get; private set; }

            public void Sync()
            {
                backendHandler.MakeBackendRequest(url, result =>
                {
                    Successful = result.Success;
                    Result = result.Body;
                    OnComplete(this);
                }, body, method);
            }
        }
    }
}
