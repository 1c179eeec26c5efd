/*
 * Tests of the level pack and of map progress through it, driven by host text commands and checked
 * against the engine's screen dump. Each test starts from a fresh engine through
 * Engine.StartNewGame or MapTests.ReturnToTheMap, then plays with MapTests.Run and reads results
 * from SwfInput.Screen, MapTests.Top or the game's controllers. WinTheLastUnlockedLevel is shared:
 * it taps the node at the map's rest point and plays that level through to the map's rewards.
 */
using System.Linq;
using System.Text.RegularExpressions;
using FarmCubesHost;
using UnityEngine;
using Xunit;

namespace FarmCubesTests
{
    public class LevelPackTests
    {
        [Fact]
        public void Every_level_of_the_pack_loads_its_board_and_starts_with_its_moves_and_objectives()
        {
            Engine.StartNewGame();
            // The pack loads 28 levels; the loop below loads, checks and loses each in turn within
            // one engine run.
            Assert.Equal(28, LevelDataManager.levelDataPack.Count);
            // A level may leave out the lists of goals it has none of.
            var grass = (FCLevelData)LevelDataManager.GetLevelDataById(4);
            // Nulling level 4's lists on the loaded data makes the loop exercise that case; the
            // goal count below reads a null list as zero through ?. and ??.
            grass.breakObstaclesObjectives = null;
            grass.collectAnimalObjectives = null;
            grass.collectEggcellentObjectives = null;
            foreach (FCLevelData level in LevelDataManager.levelDataPack.Cast<FCLevelData>())
            {
                LevelDataManager.SelectLevelById(level.id);
                M3SceneManager.GetInstance().LoadScene("GameScene");
                HeadlessPlayer.RunSeconds(3);
                for (int frame = 0; frame < 600 && PopupManager.PopupsArePresent; frame++) HeadlessPlayer.RunFrame();
                string screen = SwfInput.Screen();
                // Group 1 is the text between the quotes, or empty if the dump has no txtMoves
                // field, which then fails the comparison.
                Assert.Equal(level.objConfig.ToString(), Regex.Match(screen, "txtMoves text \"([^\"]*)\"").Groups[1].Value);
                // One goal for any obstacle count above zero, one each for tile, corn and wheat,
                // and one per animal and egg entry; e.g. corn, wheat and two animals give 4 and
                // the panel "@goalWithSlots4", while no goals give "@goalWithSlotsScore".
                int goals = (level.breakObstaclesObjectives?.Any(count => count > 0) == true ? 1 : 0) + (level.collectObjectiveTile > 0 ? 1 : 0)
                    + (level.collectCornObjective > 0 ? 1 : 0) + (level.collectWheatObjective > 0 ? 1 : 0)
                    + (level.collectAnimalObjectives?.Count ?? 0) + (level.collectEggcellentObjectives?.Count ?? 0);
                Assert.Contains("objectivePanel01 clip @goalWithSlots" + (goals == 0 ? "Score" : goals.ToString()), screen);

                // The lose popup names every objective the level failed.
                MapTests.Run("gui God Mode", "gui Lose");
                for (int frame = 0; frame < 600 && !PopupManager.PopupsArePresent; frame++) HeadlessPlayer.RunFrame();
                HeadlessPlayer.RunSeconds(1);
                Assert.True(PopupManager.isSpawned<LoseScreenPopup>(), "level " + level.id);
            }

            // The log holds everything written since StartNewGame, so an exception in any of the
            // levels fails the test.
            Assert.DoesNotContain("Exception", Engine.Log.ToString());
        }

        /// <summary>Plays the last unlocked level from the map, wins it and waits through the map's rewards.</summary>
        internal static void WinTheLastUnlockedLevel()
        {
            // The last unlocked node rests at (384, 512), so this tap opens that level.
            MapTests.Run("tap 384 512", "frames 20");
            // A level that unlocks a PUB shows it before the briefing.
            if (MapTests.Top().Contains("PUBUnlockedPopup")) MapTests.Run("click buttonOk01", "wait 2");
            MapTests.Run("click buttonPlayAll01", "wait 3");
            MapTests.WinTheLevel(3);
            MapTests.Run("click buttonOk01", "wait 2", "click buttonClaim01", "wait 8");
        }

        [Fact]
        public void Winning_level_6_asks_to_connect_to_facebook_and_winning_level_12_starts_the_starter_pack_not_run_out_before()
        {
            // Unlocked to 6, node 6 is the last unlocked, the one WinTheLastUnlockedLevel plays.
            MapTests.ReturnToTheMap(progress => progress.UnlockAllLevelToLevelId(6));
            WinTheLastUnlockedLevel();
            Assert.StartsWith("== ConnectToFaceBookPopup(Clone)", MapTests.Top());

            Assert.False(MapTests.ReturnToTheMap(progress => progress.UnlockAllLevelToLevelId(12)).StarterPackBundleButton.activeSelf);
            // Not started yet, it has no time left and a check of its time does not end it.
            Assert.Equal(System.TimeSpan.Zero, BundlePackageManager.GetTimeDifferentFromStartTime(BundleEventData.BundleType.StarterPack));
            // Run before the win with the pack unstarted; the win must still show the pack's popup
            // afterwards.
            BundlePackageManager.CheckTimeAndUpdateStatus(BundleEventData.BundleType.StarterPack, true);
            WinTheLastUnlockedLevel();
            Assert.StartsWith("== StarterPackPopup(Clone)", MapTests.Top());
            MapTests.Run("click buttonClose", "wait 2");
            Assert.True(Object.FindObjectOfType<FarmCubesMapScene>().StarterPackBundleButton.activeSelf);
        }

        [Fact]
        public void The_PUB_center_shows_the_premium_slot_from_node_9_and_each_PUB_unlocks_on_its_node()
        {
            foreach (int node in new[] { 8, 9 })
            {
                MapTests.ReturnToTheMap(progress => progress.UnlockAllLevelToLevelId(node));
                MapTests.Run("wait 2", "click PUBCenterButton:buttonPubCenter01", "frames 20");
                Assert.Equal(node > 8, SwfInput.Screen().Contains("clip @premium"));
            }

            foreach (PUBType pub in new[] { PUBType.RemoveRock, PUBType.RemoveAnimals, PUBType.MudRemover })
            {
                // Each booster's unlock level comes from the controller's data, so the test
                // follows the level data rather than fixed numbers.
                int level = FarmCubes.getInstance().PubCenterController.GetAllPUBS().Find(p => p.Type == pub).UnlockedAtLevel;
                MapTests.ReturnToTheMap(progress => progress.UnlockAllLevelToLevelId(level));
                Assert.True(FarmCubes.getInstance().PubCenterController.GetAllPUBS().Find(p => p.Type == pub).Locked);
                MapTests.Run("wait 2", "tap 384 512", "frames 20");
                Assert.StartsWith("== PUBUnlockedPopup(Clone)", MapTests.Top());
                Assert.False(FarmCubes.getInstance().PubCenterController.GetAllPUBS().Find(p => p.Type == pub).Locked);
            }
        }

        [Fact]
        public void Growing_a_PUB_shows_it_at_its_old_then_its_new_level_and_returns_to_its_upgrade_popup()
        {
            MapTests.ReturnToTheMap(progress => progress.UnlockAllLevelToLevelId(6));
            // Closes the unlock popup of level 6's booster, uses the debug GUI and the soft
            // currency button, then opens the PUB center and presses upgrade and then grow on the
            // first slot.
            MapTests.Run("wait 2", "tap 384 512", "frames 20", "click buttonOk01", "wait 2", "click buttonCloseAll01", "wait 2",
                "gui God Mode", "frames 20", "click buttonSoftCurrency", "click buttonBackAll01", "wait 2",
                "click PUBCenterButton:buttonPubCenter01", "frames 20", "click pubSlot01.pubLevelInfoX.buttonUpGrade01", "frames 30",
                "click buttonGrow01", "frames 2");
            // Two frames into growing, the popup shows the animal upgrade at level 1 before and
            // level 2 after; the string checks that both lines are adjacent.
            Assert.Contains("pubDisplayBefore clip @pub_c_UpgradeAnimals_1\n  pubDisplayAfter clip @pub_c_UpgradeAnimals_2\n", SwfInput.Screen());

            MapTests.Run("wait 2");
            // After 2 s the game is back on the upgrade popup at idle, now showing level 2 as
            // current.
            Assert.StartsWith("== PUBUpgradePopup(Clone) (swf/PUBUpgradePopup.swf:PUBUpgradePopup) @idle\n", SwfInput.Screen());
            Assert.Contains("pubDisplayCurrent clip @pub_c_UpgradeAnimals_2", SwfInput.Screen());
        }
    }
}
