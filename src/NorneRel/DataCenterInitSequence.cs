/*
 * Initializes the data center for the account that is logged in, as one step in a sequence chain.
 * It takes the data center, mono utility and account manager from the registry. It creates a
 * BackendHandler only when the account has an access token, and registers that handler, or null,
 * as IBackendHandler. The data center is then set up with a sync controller and the mono engine.
 * ProcessInit is told whether a backend exists. When the data center raises OnInitComplete,
 * HandleOnInitComplete unsubscribes and ends the step.
 */
using UnityEngine;
using NorneRel.Utilities.Mono;
using NorneRel.Account;
using NorneRel.Data;

namespace NorneRel
{
    public class DataCenterInitSequence: SequenceHandler
    {
        private IServiceRegistry serviceRegistry;
        private string gameID;
        private string gameToken;
        private string gameVersion;

        public DataCenterInitSequence(string gameID, string gameToken, string gameVersion, IServiceRegistry serviceRegistry)
        {
            this.gameID = gameID;
            this.gameToken = gameToken;
            this.gameVersion = gameVersion;
            this.serviceRegistry = serviceRegistry;
            SequenceID = "DataCenterInit";
        }

        public override void HandleSequence (SequenceInfo info)
        {
            base.HandleSequence(info);

            IDataCenter dataCenter = serviceRegistry.GetService<IDataCenter>();
            MonoUtility monoUtility = serviceRegistry.GetService<MonoUtility>();
            IAccountManager accountManager = serviceRegistry.GetService<IAccountManager>();

            IBackendHandler backendHandler = null;
            if (!string.IsNullOrEmpty(accountManager.AccessToken))
            {
                backendHandler = new BackendHandler();
            }
            // Null is registered too, with overwrite on, so an offline run replaces a handler left
            // by an earlier login instead of keeping it.
            serviceRegistry.RegisterService(typeof(IBackendHandler), backendHandler, true);
            if (backendHandler != null)
            {
                backendHandler.Init(monoUtility.MonoEngine, gameID, gameToken, gameVersion, accountManager.AccountId, accountManager.UserItemId, accountManager.AccessToken, 20f);
            }

            // An earlier run whose pull got no answer (a 401 relogs in and runs this again) is
            // still subscribed; the sequence ends once.
            dataCenter.OnInitComplete -= HandleOnInitComplete;
            dataCenter.OnInitComplete += HandleOnInitComplete;
            // The same, possibly null, backend handler goes into the SyncController, and
            // ProcessInit(false) selects the path without a backend.
            dataCenter
                .Initialize()
                .WithSyncController(new SyncController(new DataStorage(accountManager.AccountId), backendHandler))
                .WithMonoEngine(monoUtility)
                .ProcessInit(backendHandler != null);
        }

        private void HandleOnInitComplete (bool success)
        {
            IDataCenter dataCenter = serviceRegistry.GetService<IDataCenter>();
            if (dataCenter != null)
            {
                dataCenter.OnInitComplete -= HandleOnInitComplete;
            }
            // The success flag is ignored and the step always ends as handled, so the chain goes
            // on even when data center init failed.
            EndSequence(true);
        }
    }
}
