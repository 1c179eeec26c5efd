/*
 * Tests of the map scene: its start-up state, node taps and briefings, wins and the rewards that
 * follow, HUD buttons, the back key, dragging and the gold event's subscribers. The static helpers
 * are shared with the other test classes: ReturnToTheMap gives a returning player on the map, Run
 * feeds host commands in order, Top reads the first line of the screen dump, and WinTheLevel wins
 * through the level's debug GUI. Node taps use the pixel rule in the class summary.
 */
using System.Linq;
using System.Text.RegularExpressions;
using FarmCubesHost;
using UnityEngine;
using Xunit;

namespace FarmCubesTests
{
    /// <summary>
    /// The map, "AdvScene1", as MapSceneBuilder builds it: at rest, the last unlocked level's node is
    /// at screen pixel (384, 512) and level n at (384, 512 + 200 (n - that level)).
    /// </summary>
    public class MapTests
    {
        /// <summary>A returning player: what the first run left, then the game started again on those files.</summary>
        internal static FarmCubesMapScene ReturnToTheMap(System.Action<UserProgressController> progress)
        {
            // Each call starts from new files and edits progress on the running game; the restart
            // then loads the map from the saved files.
            Engine.StartNewGame();
            progress(UserProgressHandler.GetInstance().Controller);
            // The missing soft currency is calculated and claimed before the restart, so the
            // restart begins with that reward already claimed.
            SoftCurrencyRewardCalculator.CalculateMissingSoftCurrency(true);
            FarmCubes.getInstance().SoftRewardController.ClaimLastRewardedAmount();
            Engine.Restart();
            return GameObject.Find("SceneHolder").GetComponent<FarmCubesMapScene>();
        }

        internal static string Top()
        {
            string screen = SwfInput.Screen();
            // The dump's first line is the header of its first object, as "== Name(Clone) ...",
            // which tests read as the top popup.
            return screen.Substring(0, screen.IndexOf('\n'));
        }

        internal static void Run(params string[] commands)
        {
            foreach (string command in commands) Commands.Run(command);
        }

        /// <summary>Wins the level with the debug buttons of the level's OnGUI: God Mode, then Win1..Win3.</summary>
        internal static void WinTheLevel(int stars)
        {
            // Waits up to 600 frames for opening popups to close before using the debug buttons.
            for (int frame = 0; frame < 600 && PopupManager.PopupsArePresent; frame++) HeadlessPlayer.RunFrame();
            Run("gui God Mode", "gui Win" + stars, "frames 20", "click buttonNextAll01", "wait 3");
        }

        [Fact]
        public void A_player_past_level_2_starts_on_the_map_with_the_nodes_numbered_unlocked_to_the_last_unlocked_level_and_starred()
        {
            FarmCubesMapScene map = ReturnToTheMap(progress =>
            {
                // Score targets are indexed by stars: level 1 at target [2] earns 3 stars and
                // level 2 at [0] earns 1, the 3 and 1 checked below.
                progress.SetLevelHighScore(1, LevelDataManager.GetLevelDataById(1).scoreTarget[2], false);
                progress.SetLevelHighScore(2, LevelDataManager.GetLevelDataById(2).scoreTarget[0], false);
                progress.UnlockAllLevelToLevelId(4);
            });

            Assert.NotNull(map);
            Assert.Null(LevelDataManager.GetSelectedLevelData());
            Assert.Equal(Enumerable.Range(1, 30).Select(n => n.ToString()), map.LevelNodeButtons.Select(node => node.Text.text));
            Assert.Equal(new[] { false, false, false, false, true, true }, map.LevelNodeButtons.Take(6).Select(node => node.IsLocked));
            Assert.Equal(new[] { 3, 1, 0, 0 }, map.LevelNodeButtons.Take(4).Select(node => node.StarCount));
            // Index 3 is node 4, the last unlocked, which carries the player's indicator.
            Assert.NotNull(map.LevelNodeButtons[3].GetComponentInChildren<UserIndicator>());
            Assert.False(PopupManager.PopupsArePresent);
            Assert.DoesNotContain("Exception", Engine.Log.ToString());
        }

        [Fact]
        public void A_tapped_node_opens_its_briefing_whose_play_spends_a_heart_and_starts_the_level_unless_locked_or_coming_soon()
        {
            ReturnToTheMap(progress => progress.UnlockAllLevelToLevelId(4));

            // y 712 is node 5, one above the last unlocked (512 + 200); it is locked, so no popup
            // opens.
            Run("tap 384 712", "frames 20");
            Assert.False(PopupManager.PopupsArePresent);

            // y 312 is node 3, 200 pixels below node 4.
            Run("tap 384 312", "frames 20");
            Assert.StartsWith("== BriefingPopUp(Clone)", Top());
            Assert.Contains("txtLevelNumber text \"Level 3\"", SwfInput.Screen());
            Run("click buttonPlayAll01", "wait 3");
            // Playing spends one heart, leaving 4.
            Assert.Equal(4, UserItemHandler.GetInstance().Controller.Hearts);
            Assert.Equal(3, LevelDataManager.GetSelectedLevelData().id);
            Assert.NotNull(GameObject.Find("SceneHolder").GetComponent<FarmGameScene>());

            // With progress up to the coming soon node, that node rests at the tap point.
            ReturnToTheMap(progress => progress.UnlockAllLevelToLevelId(LevelDataManager.ComingSoonNodeId));
            Run("tap 384 512", "frames 20");
            Assert.StartsWith("== ComingSoonPopUp(Clone)", Top());
        }

        [Fact]
        public void A_won_level_returns_to_the_map_which_pays_the_stars_then_scrolls_to_and_unlocks_the_next_node_and_opens_its_briefing()
        {
            Engine.StartNewGame();
            WinTheLevel(3);
            FarmCubesMapScene map = GameObject.Find("SceneHolder").GetComponent<FarmCubesMapScene>();
            // Right after the win, node 2 is still locked; the popups come first and the unlock
            // after the claim.
            Assert.True(map.LevelNodeButtons[1].IsLocked);
            Assert.StartsWith("== PUBFirstTimePopup(Clone)", Top());
            Run("click buttonOk01", "wait 2");
            Assert.StartsWith("== RewardPopup(Clone)", Top());
            Run("click buttonClaim01", "wait 6");

            // The claim pays 600 beans.
            Assert.Equal(600, FarmCubes.getInstance().SoftCurrencyController.GetSoftCurrencyCount());
            Assert.False(map.LevelNodeButtons[1].IsLocked);
            Assert.Equal(3, map.LevelNodeButtons[0].StarCount);
            Assert.StartsWith("== BriefingPopUp(Clone)", Top());
            Assert.Contains("txtLevelNumber text \"Level 2\"", SwfInput.Screen());

            // After level 2 the map first flies down from node 29.
            Run("click buttonPlayAll01", "wait 3");
            WinTheLevel(1);
            // The 12 s wait covers the longer scroll after level 2.
            Run("wait 2", "click buttonClaim01", "wait 12");
            map = GameObject.Find("SceneHolder").GetComponent<FarmCubesMapScene>();
            Assert.False(map.LevelNodeButtons[2].IsLocked);
            Assert.Contains("txtLevelNumber text \"Level 3\"", SwfInput.Screen());
            Assert.DoesNotContain("Exception", Engine.Log.ToString());
        }

        [Fact]
        public void The_hud_buttons_open_their_popups_and_the_heart_bar_shows_the_hearts()
        {
            ReturnToTheMap(progress => progress.UnlockAllLevelToLevelId(4));

            // Each button must open its popup, and Escape must close it with no popup left.
            foreach (var (button, popup) in new[]
            {
                ("GoldBuyingButton:buttonMiniAdd", "BuyGoldPopUp"), ("PUBCenterButton:buttonPubCenter01", "PUBCenterPopup"),
                ("DailyTaskButton:buttonInvisible01", "DailyTaskPopup"), ("MessageCenterButton:buttonInvisible01", "MessageCenterPopup"),
                ("SettingButton:buttonSettings01", "GameSettingPopUp")
            })
            {
                Run("click " + button, "frames 20");
                Assert.StartsWith("== " + popup + "(Clone)", Top());
                Run("key Escape", "frames 20");
                Assert.False(PopupManager.PopupsArePresent, popup);
            }

            UserItemHandler.GetInstance().Controller.UseHeart(2);
            Run("frames 10");
            // With two hearts used, the bar lists three heart icons and a two-digit mm:ss timer.
            Assert.Matches(new Regex("== HeartBar.*\n  iconHeart01 clip\n  iconHeart02 clip\n  iconHeart03 clip\n  txtTimer text \"\\d\\d:\\d\\d\""), SwfInput.Screen());
        }

        [Fact]
        public void The_back_key_on_the_map_asks_before_quitting_unless_a_popup_takes_it()
        {
            ReturnToTheMap(progress => progress.UnlockAllLevelToLevelId(4));

            // With settings open, Escape closes only that popup.
            Run("click buttonSettings01", "frames 20", "key Escape", "frames 20");
            Assert.False(PopupManager.PopupsArePresent);

            // With nothing open, Escape asks before quitting.
            Run("key Escape", "frames 20");
            Assert.StartsWith("== ExitConfirmPopup(Clone)", Top());
        }

        [Fact]
        public void A_drag_scrolls_the_map_and_its_nodes_are_tapped_where_they_went()
        {
            FarmCubesMapScene map = ReturnToTheMap(progress => progress.UnlockAllLevelToLevelId(4));

            // The finger moves from 300 to 500 and lifts where it rests, a drag of 200 pixels.
            Run("down 100 300", "down 100 400", "down 100 500", "down 100 500", "up 100 500", "frames 60");

            // The node follows the finger's 200 pixels, 100 a unit, and no further.
            float y = map.LevelNodeButtons[3].transform.position.y;
            Assert.InRange(y, 1.9f, 2.1f);
            // Turns the node's height back into pixels, e.g. y = 2 gives tap 384 712; invariant
            // culture keeps the decimal point a dot in the command.
            Run("tap 384 " + (512 + 100 * y).ToString(System.Globalization.CultureInfo.InvariantCulture), "frames 20");
            Assert.Contains("txtLevelNumber text \"Level 4\"", SwfInput.Screen());
        }

        [Fact]
        public void The_gold_counter_leaves_the_gold_event_with_the_map()
        {
            ReturnToTheMap(progress => progress.UnlockAllLevelToLevelId(4));
            Run("tap 384 512", "frames 20", "click buttonPlayAll01", "wait 3");
            // Reads the private static OnGoldChanged delegate by reflection; null means nothing is
            // subscribed.
            var handlers = (System.Delegate)typeof(GoldStore).GetField("OnGoldChanged", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            // Once the level scene has replaced the map, no GoldBuyingButton may remain
            // subscribed.
            Assert.DoesNotContain(handlers == null ? new System.Delegate[0] : handlers.GetInvocationList(), handler => handler.Target is GoldBuyingButton);
        }
    }
}
