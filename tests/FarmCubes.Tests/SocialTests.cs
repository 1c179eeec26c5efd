/*
 * Facebook login and logout, heart requests between friends, friends shown on the map and in the
 * lose popup, and message center rows are tested here. OnTheMapOnline starts an online game with
 * levels unlocked and returns the server so that accounts can be checked. ClickFacebook presses
 * the button and waits until the account reaches the given status. AssertFacebookAccount checks
 * the session, the status and the account id. Requests the game sends are read back from
 * SocialGraph.Current.
 */
using System.Linq;
using System.Text.RegularExpressions;
using FarmCubesHost;
using NorneRel;
using NorneRel.Account;
using Xunit;

namespace FarmCubesTests
{
    /// <summary>
    /// The Facebook jobs against the server stand-in: the Facebook stand-in logs its graph's user in
    /// when the game asks; Facebook login needs the server (the account manager asks it).
    /// </summary>
    public class SocialTests
    {
        static BackendServer OnTheMapOnline(int lastUnlockedLevel)
        {
            BackendServer server = Engine.StartOnline();
            // Progress is unlocked and then the engine restarts, so the map is built with those
            // levels.
            UserProgressHandler.GetInstance().Controller.UnlockAllLevelToLevelId(lastUnlockedLevel);
            Engine.Restart();
            MapTests.Run("wait 2");
            return server;
        }

        /// <summary>Clicks a Facebook button, waits until the account has logged in or out as asked, then for the map the button loads again.</summary>
        static void ClickFacebook(LoginType login)
        {
            MapTests.Run("click buttonFacebook01");
            Engine.RunUntilLoggedIn(login);
            MapTests.Run("wait 3");
        }

        static void AssertFacebookAccount(BackendServer server, bool loggedIn)
        {
            IAccountManager account = Services.GetService<IAccountManager>();
            Assert.Equal(loggedIn, CYROTO.IsLoggedInWithValidSession);
            Assert.Equal(loggedIn ? LoginType.OnlineSocial : LoginType.OnlineDevice, account.LogStatus);
            // In both states the account id is the server account whose FacebookId is the current
            // social user, so logging out keeps the same server account.
            Assert.Equal(server.Accounts.Single(a => a.FacebookId == SocialGraph.Current.me.id).UserId.ToString(), account.AccountId);
        }

        [Fact]
        public void The_settings_Facebook_button_logs_in_to_the_Facebook_account_whose_picture_the_map_shows_and_out_and_after_level_6_the_connect_popup_logs_in()
        {
            BackendServer server = OnTheMapOnline(6);
            MapTests.Run("click SettingButton:buttonSettings01", "frames 20");
            Assert.Contains("txtConnectToFacebook text \"Log In\"", SwfInput.Screen());
            ClickFacebook(LoginType.OnlineSocial);
            AssertFacebookAccount(server, true);
            // Loaded again, the map puts the player's picture, now at hand at once, on the player's marker.
            M3SceneManager.GetInstance().LoadScene("AdvScene");
            MapTests.Run("wait 3");
            UserIndicator marker = UnityEngine.GameObject.Find("SceneHolder").GetComponent<FarmCubesMapScene>().LevelNodeButtons[5].GetComponentInChildren<UserIndicator>();
            // The picture child is named after the social user id.
            Assert.NotNull(marker.transform.FindChild("Anim/bg/imageHolder/userImage" + CYROTO.SocialUserId));

            MapTests.Run("click SettingButton:buttonSettings01", "frames 20");
            Assert.Contains("txtConnectToFacebook text \"Log Out\"", SwfInput.Screen());
            ClickFacebook(LoginType.OnlineDevice);
            AssertFacebookAccount(server, false);
            // The button loads the map at once, before the device account's data has come from the
            // server: the map is loaded again now that it has.
            M3SceneManager.GetInstance().LoadScene("AdvScene");
            MapTests.Run("wait 3");

            // Winning level 6, the last unlocked one, opens the connect-to-Facebook popup.
            LevelPackTests.WinTheLastUnlockedLevel();
            Assert.StartsWith("== ConnectToFaceBookPopup(Clone)", MapTests.Top());
            ClickFacebook(LoginType.OnlineSocial);
            AssertFacebookAccount(server, true);
            // The whole login, logout and login sequence must log no exception.
            Assert.DoesNotContain("Exception", Engine.Log.ToString());

            // Logging in again while the server can't be reached fails, and says so.
            bool? relogin = null;
            // The handler is kept in a variable so the same delegate can be removed afterwards.
            System.Action<bool> answer = ok => relogin = ok;
            CYROTO.OnLoginComplete += answer;
            // With the server stopped, Relogin answers false; RunUntil waits for that answer.
            server.Stop();
            CYROTO.Relogin();
            Engine.RunUntil(() => relogin != null);
            CYROTO.OnLoginComplete -= answer;
            Assert.False(relogin);
        }

        [Fact]
        public void Hearts_asked_from_friends_are_sent_and_the_message_center_accepts_the_hearts_that_came()
        {
            OnTheMapOnline(4);
            MapTests.Run("click MessageCenterButton:buttonInvisible01", "wait 2");
            // Before any Facebook login the message center has no rows.
            Assert.DoesNotContain("txtItemText", SwfInput.Screen());
            MapTests.Run("key Escape", "frames 20");

            MapTests.Run("click SettingButton:buttonSettings01", "frames 20");
            ClickFacebook(LoginType.OnlineSocial);
            // Five hearts less two leaves three, so accepting the single heart that came gives
            // four.
            UserItemHandler.GetInstance().Controller.UseHeart(2);
            MapTests.Run("click MessageCenterButton:buttonInvisible01", "wait 2");
            string screen = SwfInput.Screen();
            Assert.Contains("txtName text \"Alex Barnes\"", screen);
            Assert.Contains("txtItemText text \"Sent a Heart\"", screen);
            Assert.Contains("txtItemText text \"Asked a Heart\"", screen);

            // Accepting sends a heart back to the friend who asked and none to the player.
            MapTests.Run("click buttonGreenCheck01", "wait 2");
            Assert.Equal(4, UserItemHandler.GetInstance().Controller.Hearts);
            Assert.DoesNotContain("txtItemText", SwfInput.Screen());
            Assert.Contains(SocialGraph.Current.requests, r => r.to == "10000003" && r.action_type == "send");
            Assert.DoesNotContain(SocialGraph.Current.requests, r => r.to == SocialGraph.Current.me.id);

            UserItemHandler.GetInstance().Controller.UseHeart(4);
            // With no hearts left, asking from the out-of-hearts popup sends askfor requests to
            // both friends, in that order.
            MapTests.Run("key Escape", "frames 20", "tap 384 512", "frames 20", "click buttonPlayAll01", "frames 20", "click buttonAskFriend", "frames 20");
            Assert.Equal(new[] { "10000002", "10000003" }, SocialGraph.Current.requests.Where(r => r.action_type == "askfor").Select(r => r.to));
        }

        [Fact]
        public void A_Facebook_players_friends_stand_on_the_map_at_their_levels_and_in_the_lose_popups_slider_which_invites()
        {
            OnTheMapOnline(3);
            MapTests.Run("click SettingButton:buttonSettings01", "frames 20");
            ClickFacebook(LoginType.OnlineSocial);
            // The friends' progress comes after the login; the map shows it when it is built again.
            Engine.RunUntil(() => CYROTO.FriendStore.GetFriendScoreList().Any(level => level.FriendScoreList.Any(friend => friend.Score > 0)));
            Engine.Restart();
            FarmCubesMapScene map = UnityEngine.Object.FindObjectOfType<FarmCubesMapScene>();
            // Friend avatars stand only on the nodes of levels 2 and 4.
            Assert.Equal(new[] { "2", "4" }, map.LevelNodeButtons.Where(node => node.GetComponentInChildren<FriendAvatar>() != null).Select(node => node.Text.text));

            MapTests.Run("wait 2", "tap 384 112", "frames 20", "click buttonPlayAll01", "wait 3", "wait 2", "gui God Mode", "gui Lose", "wait 3");
            string screen = SwfInput.Screen();
            // Lazy matches keep the order: rank 1 with 6100 comes before rank 2 with 5200.
            Assert.Matches(@"txtRank text ""1""[\s\S]*?txtScore text ""6100""[\s\S]*?txtRank text ""2""[\s\S]*?txtScore text ""5200""", screen);
            // After the two friends come the people to invite.
            MapTests.Run("click screenModuleFriendSlider.scrollAreaFriends01.ScrollItem3.poloaroidOneFriend01.buttonInvite0", "frames 5");
            // Exactly one invite is sent, and it goes to someone in the invitable list.
            Assert.Single(SocialGraph.Current.requests, r => r.action_type == "invite" && SocialGraph.Current.invitable.Any(person => person.id == r.to));
        }

        [Fact]
        public void A_heart_accepted_on_its_row_comes_only_if_its_request_is_still_there()
        {
            OnTheMapOnline(4);
            MapTests.Run("click SettingButton:buttonSettings01", "frames 20");
            ClickFacebook(LoginType.OnlineSocial);
            UserItemHandler.GetInstance().Controller.UseHeart(2);
            MapTests.Run("click MessageCenterButton:buttonInvisible01", "wait 2");
            // Taken meanwhile on another device.
            SocialGraph.Current.requests.RemoveAll(r => r.action_type == "send");
            MapTests.Run("click scrollAreaMessageCenter01.ScrollItem1.buttonMC01", "wait 1");
            // The heart is not granted because its request is gone: hearts stay at 3, yet the row
            // is removed.
            Assert.Equal(3, UserItemHandler.GetInstance().Controller.Hearts);
            Assert.DoesNotContain("Sent a Heart", SwfInput.Screen());
        }
    }
}
