using System;
using System.Collections.Generic;
using NorneRel;
using NorneRel.Account;
using NorneRel.Data;
using NorneRel.Social;
using UnityEngine;

/// <summary>
/// The game's door to the NorneRel services. Init sets up the services, the account (which stays
/// on this device while offline) and the data center; the rest reads the current state of them.
/// </summary>
public static class CYROTO
{
    /// <summary>
    /// The game's gold store, also reachable as CYROTO.GoldStore.
    /// </summary>
    public class GoldStore : global::GoldStore
    {
    }

    /// <summary>
    /// Raised when a login made after Init has finished: with true once the data center has been
    /// set up again for the account and the game's modules reloaded, with false when it failed.
    /// </summary>
    public static event Action<bool> OnLoginComplete;

    private static RequestCenter requestCenter;

    /// <summary>
    /// The account whose data the data center holds.
    /// </summary>
    private static string dataAccountId;

    public static string GameVersion { get; private set; }

    /// <summary>
    /// Runs the "AccountManagerInit" and then the "LeaderboardsInit" and "DataCenterInit" sequences,
    /// and starts the services that need the account; onComplete gets true
    /// when the account was handled. It runs once the data center is set up for the account and
    /// before an online pull answers, so the modules the game then builds are there when the pulled
    /// data is merged into them (the game waits for IDataCenter.HasInitialized).
    /// </summary>
    public static void Init(string gameId, string secret, string version, Action<bool> onComplete)
    {
        GameVersion = version;
        requestCenter = null;
        Services.Init(gameId, secret, version, CYROTOConfig.inst.GetURL(CYROTOConfigData.Server.Game));

        Services.StartSequence("AccountManagerInit", accountReady =>
        {
            dataAccountId = Services.GetService<IAccountManager>().AccountId;
            Services.StartSequence("LeaderboardsInit", null, FriendStore);
            Services.StartSequence("DataCenterInit");
            StartAccountServices();
            // From the account to itself: its modules merge the server data when the pull answers.
            Services.GetService<IDataCenter>().Transfer(dataAccountId);
            onComplete(accountReady);
        },
        new List<Action<string, string>> { (url, method) => { }, (url, method) => { } },
        new List<Action> { HandleLoginComplete, HandleLoginFailed, HandleLogoutComplete },
        new string[0]);
    }

    /// <summary>
    /// Logged in through the social network.
    /// </summary>
    public static bool IsLoggedIn
    {
        get { return Services.GetService<IAccountManager>().LogStatus == LoginType.OnlineSocial; }
    }

    public static bool IsLoggedInWithValidSession
    {
        get { return IsLoggedIn && SocialHelper.IsSessionValid; }
    }

    public static string SocialUserId
    {
        get { return Services.GetService<IAccountManager>().SocialId; }
    }

    public static ISocialHelper SocialHelper
    {
        get { return Services.GetService<ISocialHelper>(); }
    }

    public static IFriendStore FriendStore
    {
        get { return SocialHelper as IFriendStore; }
    }

    public static RequestCenter RequestCenter
    {
        get
        {
            if (requestCenter == null)
            {
                requestCenter = new RequestCenter(((FacebookHelper)SocialHelper).Network);
            }
            return requestCenter;
        }
    }

    /// <summary>
    /// Puts every data module back to its defaults and saves it; debug builds also clear the
    /// player's data on the server.
    /// </summary>
    public static void Reset()
    {
        IDataCenter dataCenter = Services.GetService<IDataCenter>();
        if (Debug.isDebugBuild)
        {
            dataCenter.Clear();
        }

        foreach (IDataModule module in dataCenter.GetRegisteredModules())
        {
            module.GenerateDefaultData();
            module.Save();
            module.OnLoadComplete(true);
        }
    }

    /// <summary>
    /// Logs in again the way the account last did (after the server refused the token).
    /// </summary>
    public static void Relogin()
    {
        Services.GetService<IAccountManager>().Relogin();
    }

    /// <summary>
    /// A login or logout after Init changes the account, so the data center is set up again for it
    /// and the modules the game built in FarmCubes are reloaded.
    /// </summary>
    private static void ReloadAccountData(Action onReloaded)
    {
        dataAccountId = Services.GetService<IAccountManager>().AccountId;
        Services.StartSequence("LeaderboardsInit", null, FriendStore);
        Services.StartSequence("DataCenterInit", success =>
        {
            FarmCubes.getInstance().ReloadModules();
            if (onReloaded != null)
            {
                onReloaded();
            }
        });
        StartAccountServices();
    }

    /// <summary>
    /// With the backend handler that DataCenterInit registered for the account (none offline):
    /// receipts of paid purchases are verified, and the start-up scene's PushNotificationManager
    /// registers the device for push notifications.
    /// </summary>
    private static void StartAccountServices()
    {
        IBackendHandler backendHandler = Services.GetService<IBackendHandler>();
        GoldStore.StartPurchaseVerification(backendHandler);
        UnityEngine.Object.FindObjectOfType<PushNotificationManager>().Init(backendHandler);
    }

    /// <summary>
    /// The data kept under the previous account (e.g. offline play before a new player's device
    /// login, or the same account after a relogin) is transferred to the logged-in one: merged at
    /// once with its local data, and with its server data when the pull started here comes back.
    /// </summary>
    private static void HandleLoginComplete()
    {
        string previousAccountId = dataAccountId;
        ReloadAccountData(() =>
        {
            if (OnLoginComplete != null)
            {
                OnLoginComplete(true);
            }
        });
        Services.GetService<IDataCenter>().Transfer(previousAccountId);
    }

    private static void HandleLoginFailed()
    {
        if (OnLoginComplete != null)
        {
            OnLoginComplete(false);
        }
    }

    private static void HandleLogoutComplete()
    {
        ReloadAccountData(null);
    }
}
