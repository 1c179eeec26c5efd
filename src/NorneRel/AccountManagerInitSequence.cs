/*
 * Creates the account manager, registers it as a service and hooks the caller's callbacks into it,
 * ending this sequence step once the manager reports its init is done. HandleSequence reads three
 * positional entries from info.Args: a list of two request callbacks (started, stopped), a list of
 * three login callbacks (complete, failed, logout) and an array of authentication methods. A new
 * BackendHandler forwards its request events to the first two callbacks, with the method turned
 * into a string. The manager is built from services already in the registry. It replaces any
 * earlier IAccountManager before Init is called.
 */
using System;
using System.Collections.Generic;
using NorneRel.Utilities.Mono;
using NorneRel.Account;

namespace NorneRel
{
    public class AccountManagerInitSequence: SequenceHandler
    {
        private string gameID;
        private string gameToken;
        private string gameVersion;
        
        public AccountManagerInitSequence(string gameID, string gameToken, string gameVersion)
        {
            this.gameID = gameID;
            this.gameToken = gameToken;
            this.gameVersion = gameVersion;
            SequenceID = "AccountManagerInit";
        }
        
        public override void HandleSequence (SequenceInfo info)
        {
            base.HandleSequence(info);
            // The direct casts throw InvalidCastException if an entry has another type, and a
            // missing entry throws on indexing.
            List<Action<string, string>> onRequestCallbackList = (List<Action<string, string>>)info.Args[0];
            RequestNotification requestStartedCallback = (url, method) => onRequestCallbackList[0](url, method.ToString());
            RequestNotification requestStopCallback = (url, method) => onRequestCallbackList[1](url, method.ToString());

            List<Action> onLoginCallbackList = (List<Action>)info.Args[1];
            Action onLoginComplete = onLoginCallbackList[0];
            Action onLoginFailed = onLoginCallbackList[1];
            Action onLogoutComplete = onLoginCallbackList[2];

            // With "as", a third argument of another type becomes null instead of throwing, and
            // that null is passed on to AccountManager.
            string[] authenticationMethods = info.Args[2] as string[];

            BackendHandler backendHandler = new BackendHandler();
            backendHandler.RequestStarted += requestStartedCallback;
            backendHandler.RequestStopped += requestStopCallback;

            IAccountManager accountManager = new AccountManager(Services.GetService<MonoUtility>().MonoEngine, Services.GetService<ISocialHelper>(), new LocalStorage("Shared"), backendHandler, authenticationMethods);
            Services.RegisterService(typeof(IAccountManager), accountManager, true);

            // Init completion always ends the step as handled, so the next handler runs; login
            // outcomes reach the caller only through the login callbacks.
            accountManager.InitComplete += () =>
            {
                EndSequence(true);
            };
            accountManager.LoginComplete += onLoginComplete;
            accountManager.LoginFailed += onLoginFailed;
            accountManager.LogoutComplete += onLogoutComplete;
            // All handlers are attached before Init, so events raised while Init is still running
            // are not missed.
            accountManager.Init(gameID, gameToken, gameVersion, UnityEngine.Application.isWebPlayer);
        }
    }
}
