/*
 * Three tests drive the game through the host's Engine and HeadlessPlayer and check what the
 * account starts: leaderboards, verified gold purchases and push registration. Each test either
 * starts offline or starts against a local BackendServer from Engine.StartOnline. It then runs
 * frames, or Engine.RunUntil, until the effect shows, and asserts on the log, on PlayerPrefs or
 * PersistentStorage, or on what the server recorded. Engine.Restart starts the game again, so each
 * test can check what a new start keeps, sends again or reads back.
 */
using System.Linq;
using System.Threading;
using FarmCubesHost;
using NorneRel;
using NorneRel.Account;
using NorneRel.Data;
using NorneRel.Social;
using Soomla.Store;
using UnityEngine;
using Xunit;

namespace FarmCubesTests
{
    /// <summary>The services started with the account: leaderboards, verified purchases, push registration.</summary>
    public class AccountServicesTests
    {
        /// <summary>
        /// Joins a level's rankings in list order as "name rank", so one string checks both the
        /// order and the ranks, e.g. "Kim Meadows 1, Sam Fields 1, Alex Barnes 2".
        /// </summary>
        static string Ranks(ILeaderboardsManager leaderboards, int level)
        {
            return string.Join(", ", leaderboards.GetLeaderboardByLevel(level).Rankings.Select(p => p.name + " " + p.rank));
        }

        [Fact]
        public void Leaderboards_online_every_level_is_ranked_dense_or_standard_as_asked_with_the_players_own_rank_offline_nothing_is_asked_and_the_last_boards_are_read_back()
        {
            Engine.StartNewGame();
            FriendProgressHandler.GetInstance().Initialize();
            HeadlessPlayer.RunFrames(5);
            // Offline, the log shows a failed initialization and no request whose path holds
            // /leaderboards.
            Assert.Contains("Leaderboards initialized. Success? False", Engine.Log.ToString());
            Assert.DoesNotContain("/leaderboards", Engine.Log.ToString());

            // A Facebook player's online start: the boards, as long as the friends and the player,
            // come from the scores the server's users synced.
            BackendServer server = Engine.StartOnline();
            // Level 1 gets a high score of 6100, synced before login, so the player's own ranking
            // read at the end has this score.
            UserProgressHandler.GetInstance().Controller.SetLevelHighScore(1, 6100, false);
            OnlineTests.Sync();
            LoginHelper.GetInstance().Login(ok => { });
            ILeaderboardsManager leaderboards = Services.GetService<ILeaderboardsManager>();
            // The boards arrive after login, so this waits until the list has any board at all
            // before counting them.
            Engine.RunUntil(() => leaderboards.GetLeaderboardsAsList().Count > 0);
            // The test expects one board per level, up to the node just before ComingSoonNodeId.
            Assert.Equal(LevelDataManager.ComingSoonNodeId - 1, leaderboards.GetLeaderboardsAsList().Count);
            // Two players tie at 1 and the next is 2, which is dense ranking; the Standard request
            // below gives the same next player 3.
            Assert.Equal("Kim Meadows 1, Sam Fields 1, Alex Barnes 2", Ranks(leaderboards, 1));

            // Each answer bumps this counter, so each RunUntil waits for exactly the next
            // callback, the first at 1 and the second at 2.
            int answers = 0;
            leaderboards.RefreshRankings(0, 1, 10, Leaderboard.RankingType.Standard, ok => answers++);
            Engine.RunUntil(() => answers == 1);
            Assert.Equal("Kim Meadows 1, Sam Fields 1, Alex Barnes 3", Ranks(leaderboards, 1));
            string me = Services.GetService<IAccountManager>().AccountId;
            leaderboards.RefreshParticipantRanking(me, 1, ok => answers++);
            Engine.RunUntil(() => answers == 2);
            Participant mine = leaderboards.GetParticipantInfoByIxrarexID(me, 1);
            Assert.Equal((1, 6100), (mine.rank, mine.score));

            // A start without the server reads back the boards last asked for (level 1) from the player's cache.
            server.Stop();
            Engine.Restart();
            // Without the server, only level 1 is read back, the board refreshed last.
            Assert.Equal(new[] { 1 }, Services.GetService<ILeaderboardsManager>().GetLeaderboardsAsTable().Keys);
        }

        [Fact]
        public void A_paid_gold_pack_adds_its_gold_once_its_receipt_is_verified_once_and_a_failed_send_is_kept_for_the_next_start_unpaid_nothing()
        {
            BackendServer server = Engine.StartOnline();
            PopupManager.SpawnPopup(PopupType.BuyGoldPopup, null, null);
            HeadlessPlayer.RunFrames(15);
            // Without TestPurchasesSucceed the click buys nothing: no gold, and no product in
            // "1_1_Purchases".
            Assert.Contains("txtPrice text \"$4.99\"", SwfInput.Screen());
            Commands.Run("click goldPack02.buttonGoldPack02");
            Assert.Equal(0, GoldStore.GetGoldLeft());
            Assert.DoesNotContain("farm.currency", PlayerPrefs.GetString("1_1_Purchases"));

            // The flag is reset in finally, so a failed assertion does not leave purchases
            // succeeding for the tests that follow.
            SoomlaStore.TestPurchasesSucceed = true;
            try
            {
                // Paid, and the game quits before the server's answer comes: the next start sends it again.
                Assert.True(GoldStore.Purchase("farm.currency.50", amount => { }));
                // The purchase is stored as pending before any answer from the server.
                Assert.Contains("farm.currency.50", PlayerPrefs.GetString("1_1_Purchases"));
                // This waits on the server's own thread, not on game frames, for up to 5 seconds,
                // until the server holds the purchase; the restart then drops the game before it
                // can take the answer.
                SpinWait.SpinUntil(() => server.Purchases.Count == 1, 5000);
                Engine.Restart();
                Engine.RunUntil(() => PlayerPrefs.GetString("1_1_Purchases") == "[]");
                Assert.Equal("[]", PlayerPrefs.GetString("1_1_Purchases"));
                Assert.Equal("farm.currency.50", (string)server.Purchases.Single()["productId"]);
                // The purchase sent again on restart is answered with 400, as the log shows, yet
                // the pending list still empties and the server keeps a single purchase.
                Assert.Contains("/purchases/verify ERROR:400", Engine.Log.ToString());

                server.Stop();
                Assert.True(GoldStore.Purchase("farm.currency.15", amount => { }));
                HeadlessPlayer.RunFrames(5);
            }
            finally { SoomlaStore.TestPurchasesSucceed = false; }
            // With the server stopped, the 15 pack stays pending across the frames run.
            Assert.Contains("farm.currency.15", PlayerPrefs.GetString("1_1_Purchases"));

            // A new server on the same port is reached at the address the game already uses; its
            // Purchases start empty, so Single sees only the resent 15 pack.
            server = new BackendServer(new System.Uri(server.Address).Port);
            Engine.Restart();
            Engine.RunUntil(() => PlayerPrefs.GetString("1_1_Purchases") == "[]");
            server.Stop();
            Assert.Equal("farm.currency.15", (string)server.Purchases.Single()["productId"]);
            Assert.Equal("[]", PlayerPrefs.GetString("1_1_Purchases"));
            // 65 gold is the 50 pack plus the 15 pack.
            Assert.Equal(65, GoldStore.GetGoldLeft());
        }

        [Fact]
        public void Push_an_online_start_registers_the_device_with_gcm_and_sends_its_token_to_the_server_once_and_to_an_account_switched_to()
        {
            BackendServer server = Engine.StartOnline();
            // Until the game has taken the server's answer.
            Engine.RunUntil(() => PersistentStorage.Exists("RegisteredDeviceToken"));
            string token = server.Accounts.Single(a => a.DeviceId != null).DeviceTokens.Single();
            // The token begins with the configured GCM sender id and a colon.
            Assert.StartsWith(CYROTOConfig.inst.GCMSenderId + ":", token);

            Engine.Restart();
            // After a restart the device's account still holds a single token.
            Assert.Single(server.Accounts.Single(a => a.DeviceId != null).DeviceTokens);

            // The Facebook player has an account from another device: logging in here switches to it.
            var other = new BackendServer.Account { UserId = 50, FacebookId = SocialGraph.Current.me.id };
            server.Accounts.Add(other);
            LoginHelper.GetInstance().Login(ok => { });
            Engine.RunUntil(() => other.DeviceTokens.Count > 0);
            Assert.Equal(token, other.DeviceTokens.Single());
        }
    }
}
