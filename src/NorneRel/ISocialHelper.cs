using System;
using UnityEngine;

namespace NorneRel
{
    /// <summary>
    /// The social network as the account manager and the game see it: its session, login and
    /// the player's friends' pictures and invitations.
    /// </summary>
    public interface ISocialHelper
    {
        bool IsInitialised { get; }

        /// <summary>
        /// Logged in with an access token.
        /// </summary>
        bool IsSessionValid { get; }

        string AccessToken { get; }

        string SocialUserId { get; }

        void Init(Action onInitialised);

        /// <summary>
        /// onComplete gets whether the login succeeded and a message.
        /// </summary>
        void Login(Action<bool, string> onComplete, string[] extraPermissions);

        void Logout();

        void GetProfilePictureBySocialId(string socialId, Action<Texture> onLoaded);

        /// <summary>
        /// onComplete gets success, the request id and the invited ids.
        /// </summary>
        void Invite(string message, string[] ids, Action<bool, string, string[]> onComplete, string title);
    }
}
