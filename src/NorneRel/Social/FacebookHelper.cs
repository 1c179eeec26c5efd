/*
 * Wraps the Facebook network object as the game's social helper and friend store. The network is
 * created lazily and its friend-data events are wired once. Each RefreshFriends call, made after a
 * successful login or at an init that finds a live session, replaces the cached lists when the
 * data arrives. Login, Invite and Init each subscribe one-shot handlers that remove themselves
 * before calling back. Logout swaps in empty lists, and friends' scores are built on demand from
 * the registered leaderboards.
 */
using System;
using System.Collections.Generic;
using NorneRel.Social.Facebook;
using NorneRel.Utilities.Mono;
using UnityEngine;

namespace NorneRel.Social
{
    /// <summary>
    /// ISocialHelper and IFriendStore over FacebookSocialNetwork. The friend lists are fetched
    /// after each login (and at init when a session exists) and emptied at logout; friends' scores
    /// come from the leaderboards service when one is registered.
    /// </summary>
    public class FacebookHelper : ISocialHelper, IFriendStore
    {
        private FacebookSocialNetwork network;
        /// <summary>
        /// Permissions already passed to the network, so repeated logins don't add the same
        /// permission twice.
        /// </summary>
        private HashSet<string> addedPermissions = new HashSet<string>();
        private FriendDataList friends = new FriendDataList();
        private InvitableFriendList invitableFriends = new InvitableFriendList();

        /// <summary>
        /// Made on first use, on the services' engine, which Services registers before this helper.
        /// </summary>
        internal FacebookSocialNetwork Network
        {
            get
            {
                if (network == null)
                {
                    // The data handlers are attached only here, when the network is created, so
                    // they are never added twice.
                    network = new FacebookSocialNetwork(Services.GetService<MonoUtility>().MonoEngine);
                    network.GetFriendsDataCompleted += HandleFriendsData;
                    network.GetInvitiableFriendsDataCompleted += HandleInvitableFriendsData;
                }
                return network;
            }
        }

        #region ISocialHelper implementation
        public bool IsInitialised { get; private set; }

        public bool IsSessionValid
        {
            get { return Network.IsLogin && !string.IsNullOrEmpty(Network.AccessToken); }
        }

        public string AccessToken
        {
            get { return Network.AccessToken; }
        }

        public string SocialUserId
        {
            get { return Network.SocialID; }
        }

        public void Init(Action onInitialised)
        {
            // Declared before it is assigned so the lambda can remove itself from the event.
            Action initComplete = null;
            initComplete = () =>
            {
                Network.InitComplete -= initComplete;
                IsInitialised = true;
                // A session restored at init fetches friends right away; otherwise the lists stay
                // empty until a login succeeds.
                if (IsSessionValid)
                {
                    RefreshFriends();
                }
                // onInitialised runs after IsInitialised is set, so the callback already sees it
                // as true.
                onInitialised();
            };
            Network.InitComplete += initComplete;
            Network.Init();
        }

        public void Login(Action<bool, string> onComplete, string[] extraPermissions)
        {
            foreach (string permission in extraPermissions)
            {
                // HashSet.Add returns false for a permission already added, which skips the repeat
                // call.
                if (addedPermissions.Add(permission))
                {
                    Network.AddPermission(permission);
                }
            }

            // FacebookSocialNetwork.Login does nothing while logged in.
            if (Network.IsLogin)
            {
                // When already logged in, success is reported at once and the friend lists are not
                // refreshed.
                onComplete(true, string.Empty);
                return;
            }

            Action completed = null;
            Action failed = null;
            completed = () =>
            {
                // Both handlers are removed on either outcome, so a later login cannot fire this
                // callback again.
                Network.LoginCompleted -= completed;
                Network.LoginFailed -= failed;
                // The friend requests go out before onComplete, but the lists change only when the
                // data events come back.
                RefreshFriends();
                onComplete(true, string.Empty);
            };
            failed = () =>
            {
                Network.LoginCompleted -= completed;
                Network.LoginFailed -= failed;
                onComplete(false, "Facebook login failed");
            };
            Network.LoginCompleted += completed;
            Network.LoginFailed += failed;
            Network.Login();
        }

        public void Logout()
        {
            Network.Logout();
            // New empty lists replace the old ones instead of clearing them, so lists handed out
            // earlier keep their contents.
            friends = new FriendDataList();
            invitableFriends = new InvitableFriendList();
        }

        public void GetProfilePictureBySocialId(string socialId, Action<Texture> onLoaded)
        {
            Network.GetAccountProfilePicture(socialId, texture => onLoaded(texture));
        }

        public void Invite(string message, string[] ids, Action<bool, string, string[]> onComplete, string title)
        {
            Action<FacebookRequestResult> completed = null;
            Action failed = null;
            completed = result =>
            {
                Network.InviteCompleted -= completed;
                Network.InviteFailed -= failed;
                // On success the callback receives the request id and the ids that the network
                // reports as invited.
                onComplete(true, result.RequestId, result.FriendIds);
            };
            failed = () =>
            {
                Network.InviteCompleted -= completed;
                Network.InviteFailed -= failed;
                // On failure both the request id and the invited ids are null.
                onComplete(false, null, null);
            };
            Network.InviteCompleted += completed;
            Network.InviteFailed += failed;
            Network.InviteFriends(message, ids, title);
        }
        #endregion

        #region IFriendStore implementation
        public FriendDataList GetFriendList()
        {
            return friends;
        }

        public InvitableFriendList GetInvitableFriendList()
        {
            return invitableFriends;
        }

        /// <summary>
        /// The friends' entries of each cached leaderboard; empty without friends or leaderboards.
        /// </summary>
        public FriendScoreList GetFriendScoreList()
        {
            FriendScoreList scores = new FriendScoreList();
            // With no friends, no board can hold a friend, so the leaderboard lookup is skipped.
            if (friends.Count == 0)
            {
                return scores;
            }

            ILeaderboardsManager leaderboards = Services.GetService<ILeaderboardsManager>();
            // With no leaderboards service, or none of its lists, the result stays empty.
            List<Leaderboard> boards = leaderboards == null ? null : leaderboards.GetLeaderboardsAsList();
            if (boards == null)
            {
                return scores;
            }

            foreach (Leaderboard board in boards)
            {
                List<FriendScore> levelScores = new List<FriendScore>();
                foreach (Participant participant in board.Rankings)
                {
                    if (participant.isFriend)
                    {
                        levelScores.Add(new FriendScore(participant.socialID, participant.score));
                    }
                }
                // Each board adds an entry even when it holds no friends, so the result has one
                // LevelScores per board.
                scores.Add(new FriendScoreList.LevelScores(board.LevelID, levelScores));
            }
            return scores;
        }

        public FriendData GetFriendDataBySocialId(string socialId)
        {
            // When no friend matches, Find gives the default value, which IFriendStore documents
            // as null.
            return friends.Find(friend => friend.SocialId == socialId);
        }
        #endregion

        private void RefreshFriends()
        {
            Network.GetFreindsData();
            Network.GetInvitiableFriendsData();
        }

        private void HandleFriendsData(IEnumerable<FacebookFriendData> data)
        {
            FriendDataList list = new FriendDataList();
            foreach (FacebookFriendData friend in data)
            {
                list.Add(new FriendData(friend.SocialID, friend.SocialName));
            }
            // The new list is built separately and swapped in whole; references taken earlier keep
            // the old data.
            friends = list;
        }

        private void HandleInvitableFriendsData(IEnumerable<FacebookFriendInviteData> data)
        {
            InvitableFriendList list = new InvitableFriendList();
            foreach (FacebookFriendInviteData friend in data)
            {
                list.Add(new InvitableFriendData(friend.SocialInvitationID, friend.SocialName, friend.ProfilePictureUrl));
            }
            invitableFriends = list;
        }
    }
}
