using System;

namespace NorneRel.Account
{
    /// <summary>
    /// The player's account: the ids and token of the current login and the login flow.
    /// BaseAccountManager implements it.
    /// </summary>
    public interface IAccountManager
    {
        event Action InitComplete;
        event Action LoginComplete;
        event Action LoginFailed;
        event Action LogoutComplete;

        string AccountId { get; }
        string SocialId { get; }
        string AccessToken { get; }
        string UserItemId { get; }
        string SocialUserName { get; }
        LoginType LogStatus { get; }

        void Init(string gameId, string gameToken, string gameVersion, bool isStraightToSocial = false);

        void Login();

        void Logout();

        void Relogin();
    }
}
