/*
 * Tests for game start-up. They check that the services come up before the data center and that a
 * new player lands in level 1. They check that progress, hearts, beans and gold survive a restart,
 * and that level lookups match the streaming-assets level pack. Without that pack the start fails
 * and no scene is built. A release start reports a start event to the analytics services, sets up
 * the crash-report handler, and keeps an install date already stored.
 */
using System.IO;
using Soomla.Store;
using UnityEngine;
using Xunit;

namespace FarmCubesTests
{
    public class StartTests
    {
        [Fact]
        public void A_new_player_starts_in_level_1_once_the_services_and_data_are_up()
        {
            Engine.StartNewGame();

            string log = Engine.Log.ToString();
            // The log is given as the message, so a failure shows it; both IndexOf checks require
            // that CYROTO starts and that it starts before DataCenter.
            Assert.True(log.IndexOf("CYROTO Inited") >= 0 && log.IndexOf("CYROTO Inited") < log.IndexOf("DataCenter Inited"), log);
            Assert.DoesNotContain("Exception", log);
            Assert.Equal(1, LevelDataManager.GetSelectedLevelData().id);
            Assert.NotNull(GameObject.Find("SceneHolder").GetComponent<FarmGameScene>());
        }

        [Fact]
        public void A_returning_player_finds_the_progress_hearts_beans_and_gold_of_the_last_run()
        {
            Engine.StartNewGame();
            // A high score on level 1 and unlocking the next make level 2 the last unlocked one,
            // and it is selected after the restart.
            UserProgressHandler.GetInstance().Controller.SetLevelHighScore(1, 5000, false);
            UserProgressHandler.GetInstance().Controller.UnlockNextLevel(1);
            UserItemHandler.GetInstance().Controller.UseHeart(2);
            FarmCubes.getInstance().SoftCurrencyController.Purchase(250);
            SoomlaStore.TestPurchasesSucceed = true;
            // Buying the 50-gold item needs purchases to succeed; the switch is reset in finally.
            try { StoreInventory.BuyItem("farm.currency.50"); }
            finally { SoomlaStore.TestPurchasesSucceed = false; }

            Engine.Restart();

            Assert.Equal(2, UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false));
            Assert.Equal(2, LevelDataManager.GetSelectedLevelData().id);
            // Five hearts less the two used leaves three.
            Assert.Equal(3, UserItemHandler.GetInstance().Controller.Hearts);
            Assert.Equal(250, FarmCubes.getInstance().SoftCurrencyController.GetSoftCurrencyCount());
            Assert.Equal(50, GoldStore.GetGoldLeft());
        }

        [Fact]
        public void The_pack_gives_the_levels_by_id_and_their_world_and_without_it_the_start_stops()
        {
            Engine.StartNewGame();
            // The level count is read straight from the pack file, not through LevelDataManager.
            int levels = Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "LevelData", "LevelDataPack.json"))).Count;
            Assert.Equal(levels, LevelDataManager.levelDataPack.Count);
            Assert.Equal(4, LevelDataManager.GetLevelDataById(4).id);
            // The coming-soon node takes the id one past the last level, and the last level lies
            // in world 1.
            Assert.Equal(levels + 1, LevelDataManager.ComingSoonNodeId);
            Assert.Equal(1, LevelDataManager.GetWorldIdByLevelId(levels));
            LevelDataManager.SelectLevelById(3);
            Assert.Equal(3, LevelDataManager.GetSelectedLevelData().id);

            // The new root has no app files; only BundleEvents.xml is copied, so the level pack is
            // missing and the start throws.
            string root = Engine.Fresh(withAppFiles: false);
            Directory.CreateDirectory(Application.streamingAssetsPath);
            File.Copy(Path.Combine(Engine.RepositoryAssets(), "StreamingAssets", "BundleEvents.xml"), Path.Combine(Application.streamingAssetsPath, "BundleEvents.xml"));
            Engine.StartGame();

            Assert.Contains("Exception: System.ArgumentNullException", Engine.Log.ToString());
            Assert.Null(GameObject.Find("SceneHolder"));
        }

        [Fact]
        public void A_release_start_sets_up_google_flurry_and_crash_reports_and_keeps_the_first_install_date()
        {
            Engine.Fresh();
            HeadlessPlayer.Release = true;
            // An install date stored before the start must be read back unchanged afterwards.
            PlayerPrefs.SetString("InstallDate", "2014/06/01");
            GoogleAnalyticsV3.LoggedEvents.Clear();
            FlurryAndroid.LoggedEvents.Clear();
            // The key is cleared first, so the assertion shows that this start set it.
            RaygunExceptionHandlerObject.InitializedApiKey = null;
            try
            {
                Engine.StartGame();
            }
            finally
            {
                HeadlessPlayer.Release = false;
            }

            Assert.Contains(GoogleAnalyticsV3.LoggedEvents, hit => hit.Action == "600_StartFC");
            Assert.Contains(FlurryAndroid.LoggedEvents, hit => hit.Name == "600_StartFC");
            Assert.Equal("YOUR_RAYGUN_API_KEY", RaygunExceptionHandlerObject.InitializedApiKey);
            Assert.Equal("2014/06/01", PersistentStorage.GetString("InstallDate"));
        }
    }
}
