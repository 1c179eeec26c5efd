/*
 * Initializes the leaderboards service after login, as one sequence step. HandleSequence marks any
 * existing leaderboards manager as not initialized. It fails when there is no account manager or
 * no access token. With the network reachable and a social login, it needs a friend store from
 * Args[0]. It uses the store right away if it already has friends, and otherwise polls it in a
 * coroutine. Any other login state goes to an offline path without a backend.
 * HandleOnFriendStoreInitialized builds the controller and the optional backend and hands
 * HandleOnLeaderboardsInitialize to the manager. That method ends the step with the manager's
 * success flag.
 */
using System;
using System.Collections;
using UnityEngine;
using NorneRel.Account;
using NorneRel.Social;
using NorneRel.Utilities.Mono;
using NorneRel.Data;

namespace NorneRel
{
    public class LeaderboardsInitSequence: SequenceHandler
    {
        private IServiceRegistry serviceRegistry;
        private string leaderboardsURL;
        private string passportURL;
        
        /// <summary>
        /// WaitForFriendStore sets this to 15 each time it starts, so the limit used by the wait is
        /// 15 seconds, not 30.
        /// </summary>
        private float waitingTime = 30;
        /// <summary>
        /// Seconds spent so far in the current wait, built up from frame deltas and reset to zero
        /// at the start of each wait.
        /// </summary>
        private float runningWaitTime = 0;
        
        public LeaderboardsInitSequence(string leaderboardsURL, string passportURL, IServiceRegistry serviceRegistry)
        {
            this.leaderboardsURL = leaderboardsURL;
            this.passportURL = passportURL;
            this.serviceRegistry = serviceRegistry;
            SequenceID = "LeaderboardsInit";
        }
        
        public override void HandleSequence (SequenceInfo info)
        {
            base.HandleSequence(info);
            
            ILeaderboardsManager leaderboardsManager = serviceRegistry.GetService<ILeaderboardsManager>();
            if (leaderboardsManager != null)
            {
                // The flag is reset first, so readers see the manager as not ready during this
                // init or after a failure.
                leaderboardsManager.Initialized = false;
            }

            IAccountManager accountManager = serviceRegistry.GetService<IAccountManager>();
            if (accountManager == null)
            {
                Debug.LogError("LeaderboardsInitSequence | accountManager cannot be null!");
                HandleOnLeaderboardsInitialize(false);
                return;
            }
            if (!string.IsNullOrEmpty(accountManager.AccessToken))
            {
                // Args[0] is read only when a token exists; with "as", a value of another type
                // becomes null.
                IFriendStore friendStore = info.Args[0] as IFriendStore;

                // Both conditions are needed for the online path; offline, or any non-social
                // login, goes to the backend-less branch below.
                if (Application.internetReachability != NetworkReachability.NotReachable
                    && accountManager.LogStatus == LoginType.OnlineSocial)
                {
                    if (friendStore == null)
                    {
                        Debug.LogError("LeaderboardsInitSequence | friendStore cannot be null while cyroto backendhandler is not! This could mean player is online, but FriendStore did not init.");
                        HandleOnLeaderboardsInitialize(false);
                    }
                    else
                    {
                        
                        // A non-empty friend list is taken as the sign that the store has loaded.
                        if (friendStore.GetFriendList().Count > 0)
                        {
                            HandleOnFriendStoreInitialized(friendStore, accountManager);
                        }
                        else
                        {
                            // The step then ends later, from the coroutine, which runs on the
                            // MonoUtility service.
                            serviceRegistry.GetService<MonoUtility>().RunCoroutine(WaitForFriendStore(friendStore, accountManager));
                        }
                    }
                }
                else
                {
                    // No BackendHandler is created here, and friendStore may be null; it goes to
                    // the controller as it is.
                    HandleOnFriendStoreInitialized(friendStore, accountManager, false);
                }
            }
            else
            {
                Debug.LogWarning("LeaderboardsInitSequence | Leaderboards not initialized. AccessToken seems to be empty. Did login proceed successfully?");
                HandleOnLeaderboardsInitialize(false);
            }
        }
        
        private IEnumerator WaitForFriendStore(IFriendStore friendStore, IAccountManager accountManager)
        {
            waitingTime = 15f;
            runningWaitTime = 0f;
            Debug.Log("LeaderboardsInitSequence.WaitForFriendStore | Waiting for friend store to populate..");
            // Waits one frame per iteration until friends appear or 15 seconds pass; at 60 frames
            // per second that is about 900 frames.
            while (friendStore.GetFriendList().Count <= 0 && runningWaitTime < waitingTime)
            {
                runningWaitTime += Time.deltaTime;
                yield return null;
            }
            // The loop only ends with friends present or the time used up, so exactly one branch
            // runs, and both go on to online init.
            if (friendStore.GetFriendList().Count > 0)
            {
                Debug.Log("LeaderboardsInitSequence.WaitForFriendStore | Friend store populated..");
                HandleOnFriendStoreInitialized(friendStore, accountManager);
            }
            else if (runningWaitTime >= waitingTime)
            {
                Debug.LogWarning("LeaderboardsInitSequence.WaitForFriendStore | Friend store timed out. No friend loaded!");
                HandleOnFriendStoreInitialized(friendStore, accountManager);
            }
        }
        
        private void HandleOnFriendStoreInitialized(IFriendStore friendStore, IAccountManager accountManager, bool isOnline = true)
        {
            IBackendHandler backendHandler = null;
            ILeaderboardsController leaderboardsController = new LeaderboardsController(friendStore, new DataStorage(accountManager.AccountId));

            ILeaderboardsManager leaderboardsManager = serviceRegistry.GetService<ILeaderboardsManager>();
            if (isOnline)
            {
                backendHandler = new BackendHandler();
                backendHandler.Init(Services.GetService<MonoUtility>().MonoEngine, Services.GameID, Services.GameToken, Services.GameVersion, accountManager.AccountId, accountManager.UserItemId, accountManager.AccessToken, 20f);
            }
            // A missing manager ends the step as failed, after the controller and backend have
            // been built.
            if (leaderboardsManager == null)
            {
                Debug.LogError("LeaderboardsInitSequence | leaderboards service cannot be null!");
                HandleOnLeaderboardsInitialize(false);
            }
            else
            {
                leaderboardsManager.Initialize(leaderboardsURL, passportURL, leaderboardsController, backendHandler, HandleOnLeaderboardsInitialize);
            }
            
        }

        private void HandleOnLeaderboardsInitialize(bool success)
        {
            Debug.Log("Leaderboards initialized. Success? " + success);
            // A false result becomes NotHandled, which stops the chain and sends false to the
            // caller's callback.
            EndSequence(success);
        }
    }
}
