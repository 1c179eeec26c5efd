using System;
using System.IO;
using System.Linq;
using NorneRel;
using NorneRel.Account;
using NorneRel.Data;
using UnityEngine;
using Xunit;

namespace FarmCubesTests
{
    public class OnlineTests
    {
        static void Reach(int level, int beans)
        {
            // Levels below the target get a high score of 5000 and unlock their next; e.g.
            // Reach(6, 900) does levels 1 to 5, leaving node 6 the last unlocked, then buys 900
            // beans.
            for (int id = 1; id < level; id++)
            {
                UserProgressHandler.GetInstance().Controller.SetLevelHighScore(id, 5000, false);
                UserProgressHandler.GetInstance().Controller.UnlockNextLevel(id);
            }
            FarmCubes.getInstance().SoftCurrencyController.Purchase(beans);
        }

        /// <summary>Quits, and deletes the account's data files as a new install would.</summary>
        static void QuitAndDeleteDataFiles()
        {
            string account = Services.GetService<IAccountManager>().AccountId;
            HeadlessPlayer.Quit();
            // Application.dataPath is the test's Project/Assets, so two levels up is the test's
            // temp root.
            Directory.Delete(Path.Combine(Application.dataPath, "..", "..", "Documents", "LorriRix", account), true);
        }

        /// <summary>Runs past the next push (the data center pushes every 30 s) until the server has taken it.</summary>
        internal static void Sync(int seconds = 31)
        {
            // The default 31 s passes one 30 s push; the loop then waits, at most 1200 frames,
            // until the data center has no operation left.
            HeadlessPlayer.RunSeconds(seconds);
            Engine.RunUntil(() => ((DataCenter)Services.GetService<IDataCenter>()).GetOperationCount() == 0);
        }

        static bool OnMap(int level)
        {
            // True only when the last unlocked node is that level and the map scene is loaded.
            return UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false) == level
                && GameObject.Find("SceneHolder")?.GetComponent<FarmCubesMapScene>() != null;
        }

        [Fact]
        public void Online_start_a_new_device_logs_in_pulls_its_empty_data_and_plays_level_1_and_logs_in_to_the_same_account_again()
        {
            BackendServer server = Engine.StartOnline();

            // Single fails unless exactly one account has a device id.
            BackendServer.Account account = server.Accounts.Single(a => a.DeviceId != null);
            Assert.Equal(account.UserId.ToString(), Services.GetService<IAccountManager>().AccountId);
            Assert.Equal(account.Token, Services.GetService<IAccountManager>().AccessToken);
            // Revision 0: the new account's data is empty.
            Assert.Equal(0, Services.GetService<IDataCenter>().GetRevision());
            Assert.Equal(1, LevelDataManager.GetSelectedLevelData().id);
            Assert.NotNull(GameObject.Find("SceneHolder").GetComponent<FarmGameScene>());

            Engine.Restart();

            // The restart logs in with the same device, not as a second account.
            Assert.Single(server.Accounts, a => a.DeviceId != null);
            Assert.Equal(LoginType.OnlineDevice, Services.GetService<IAccountManager>().LogStatus);
            Assert.Equal(account.UserId.ToString(), Services.GetService<IAccountManager>().AccountId);
            Assert.DoesNotContain("Exception", Engine.Log.ToString());
        }

        /// <summary>Claims the reward waiting for the stars and spends the beans down to 800, fewer than the 900 synced.</summary>
        static void ClaimAndSpend()
        {
            FarmCubes.getInstance().SoftRewardController.ClaimLastRewardedAmount();
            // Spending the count minus 800 leaves exactly 800 whatever was held.
            FarmCubes.getInstance().SoftCurrencyController.Spend(FarmCubes.getInstance().SoftCurrencyController.GetSoftCurrencyCount() - 800);
        }

        static void AssertSpentAndClaimed(BackendServer.Account account)
        {
            Assert.Equal(800, FarmCubes.getInstance().SoftCurrencyController.GetSoftCurrencyCount());
            Assert.Equal(0, FarmCubes.getInstance().SoftRewardController.LastRewardedAmount);
            Assert.Equal("800", account.Data["SoftCurrencyData-Amount"]);
            Assert.Equal("0", account.Data["SoftCurrencyRewardData-LastRewardedAmount"]);
            Assert.Equal("7", account.Data["UserProgressData-LastUnlockedNodeId"]);
        }

        [Fact]
        public void Sync_pushes_what_is_saved_in_play_a_stale_push_keeps_what_was_spent_and_claimed_and_a_fresh_install_starts_on_the_map()
        {
            BackendServer server = Engine.StartOnline();
            Reach(6, 900);
            UserItemHandler.GetInstance().Controller.UseHeart(2);
            PUBCenterController pubs = FarmCubes.getInstance().PubCenterController;
            PUB pub = pubs.GetAllPUBS().First(p => p.Locked && !p.IsPremium);
            pubs.UnlockPUBForLevelAndReturn(pub.UnlockedAtLevel);
            GoldStore.GoldSyncController.reportBuyInGameBooster(new[] { "plus_five_moves" });
            Sync();

            BackendServer.Account account = server.Accounts.Single(a => a.DeviceId != null);
            Assert.Equal("6", account.Data["UserProgressData-LastUnlockedNodeId"]);
            Assert.Equal("900", account.Data["SoftCurrencyData-Amount"]);
            // 600 is still pending as the last rewarded amount, unclaimed.
            Assert.Equal("600", account.Data["SoftCurrencyRewardData-LastRewardedAmount"]);
            // UseHeart(2) left 3 hearts.
            Assert.Equal("3", account.Data["UserItemData-Hearts"]);
            Assert.Equal("inGameBooster", (string)account.GoldReports.Single()["type"]);

            // Another device of the account pushes first, with the older data.
            account.Revision++;
            ClaimAndSpend();
            UserProgressHandler.GetInstance().Controller.UnlockNextLevel(6);
            // 61 s spans two 30 s push periods.
            Sync(61);

            Assert.Contains("StaleRevision", Engine.Log.ToString());
            // Despite the stale push, the server ends with the spent beans, the claimed reward and
            // node 7.
            AssertSpentAndClaimed(account);

            QuitAndDeleteDataFiles();
            // With the account's files deleted, this start pulls the account from the server.
            Engine.StartGame();
            Assert.True(OnMap(7));
            Assert.False(FarmCubes.getInstance().PubCenterController.IsPUBLocked(pub.Type));
        }

        [Fact]
        public void Offline_first_then_online_keeps_level_6_and_the_beans_and_what_is_spent_and_claimed_offline_stays_so_online()
        {
            Engine.StartNewGame();
            Reach(6, 900);

            // Started after offline play; the restart logs the same device in, and the sync then
            // pushes the offline progress.
            BackendServer server = FarmCubesHost.Online.Start();
            Engine.Restart();
            Sync();

            BackendServer.Account account = server.Accounts.Single(a => a.DeviceId != null);
            Assert.True(OnMap(6));
            Assert.Equal(900, FarmCubes.getInstance().SoftCurrencyController.GetSoftCurrencyCount());
            Assert.Equal("6", account.Data["UserProgressData-LastUnlockedNodeId"]);
            Assert.Equal("900", account.Data["SoftCurrencyData-Amount"]);

            // A start with no connection, then one with it.
            CYROTOConfig.inst.InternetCheckURL = string.Empty;
            Engine.Restart();
            Assert.Equal(LoginType.Offline, Services.GetService<IAccountManager>().LogStatus);
            ClaimAndSpend();
            UserProgressHandler.GetInstance().Controller.UnlockNextLevel(6);
            CYROTOConfig.inst.InternetCheckURL = server.Address;
            Engine.Restart();
            Sync();

            Assert.True(OnMap(7));
            AssertSpentAndClaimed(account);
        }

        [Fact]
        public void A_401_on_the_first_pull_relogs_in_and_the_start_reaches_the_map_and_without_the_server_the_game_starts_offline()
        {
            BackendServer server = Engine.StartOnline();
            Reach(3, 0);
            Sync();

            // Zero lifetime makes the server's tokens expire at once, so the first pull after this
            // start gets a 401.
            server.TokenLifetime = TimeSpan.Zero;
            QuitAndDeleteDataFiles();
            FarmCubesHost.Scenes.BuildStartup();
            Engine.RunUntil(() => Engine.Log.ToString().Contains("401 Unauthorized"));
            server.TokenLifetime = TimeSpan.FromDays(1);
            // With the lifetime restored, it waits until a DataCenterInit is handled after the
            // first 401.
            Engine.RunUntil(() => Engine.Log.ToString().Split("401 Unauthorized")[1].Contains("DataCenterInit Handled"));
            HeadlessPlayer.RunSeconds(3);

            string log = Engine.Log.ToString();
            // Two pieces mean exactly one DataCenterInit handled after the first 401.
            Assert.Equal(2, log.Substring(log.IndexOf("401 Unauthorized")).Split("DataCenterInit Handled").Length);
            Assert.DoesNotContain("Exception", log);
            Assert.True(OnMap(3));

            server.Stop();
            Engine.Restart();
            // With the server stopped, the restart comes up offline, yet the player is still on
            // the map at node 3.
            Assert.Equal(LoginType.Offline, Services.GetService<IAccountManager>().LogStatus);
            Assert.True(OnMap(3));
        }
    }
}
