/*
 * These tests use the host only as a player would: text commands through Commands.Run and the text
 * screen dump from SwfInput.Screen. They check the board and the map as text, the debug GUI's
 * buttons, the playing AudioSources and the analytics lines in the log. The first test finds a
 * scoring swap and a map node's tap point from the dump alone. The last test runs Program.Main
 * with its commands fed through standard input.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using FarmCubesHost;
using Soomla.Store;
using UnityEngine;
using Xunit;

namespace FarmCubesTests
{
    /// <summary>The host's screen of the board and the map, its debug GUI, the sound effects and the debug analytics.</summary>
    public class DebugHostTests
    {
        static void Run(params string[] commands)
        {
            foreach (string command in commands) Commands.Run(command);
        }

        static void WaitForPopups()
        {
            // This stops after 600 frames even if a popup never closes, so the wait cannot hang
            // and the caller's next assertion reports the problem.
            for (int frame = 0; frame < 600 && PopupManager.PopupsArePresent; frame++) HeadlessPlayer.RunFrame();
        }

        static string Top()
        {
            // The tests expect this first line to name the popup just opened, as "==
            // LosePopUp(Clone)".
            return SwfInput.Screen().Split('\n')[0];
        }

        static string[] SoundsPlaying()
        {
            // These are the names of the clips playing at this moment on the sound manager's
            // object.
            return FarmSoundManager.Instance.gameObject.GetComponents<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).ToArray();
        }

        [Fact]
        public void From_the_screen_alone_a_user_finds_a_line_making_swap_in_level_1_and_the_tap_point_of_the_last_unlocked_node()
        {
            Engine.StartNewGame();
            WaitForPopups();
            // The animals have landed.
            Run("wait 2");
            // This reads each board line "(x, y) at px py: kind 1" into a map from cell to its
            // pixel string and kind; only single-digit coordinates match, and lines of another
            // form are left out.
            var tiles = Regex.Matches(SwfInput.Screen(), @"\((\d), (\d)\) at (\d+ \d+): (\w+) 1(, hint)?(, hand)?\n")
                .ToDictionary(m => (x: int.Parse(m.Groups[1].Value), y: int.Parse(m.Groups[2].Value)), m => (pixel: m.Groups[3].Value, kind: m.Groups[4].Value));
            // A swap of neighbours a and b makes a line when either one, moved, has two more of its kind in a row or column.
            bool Line((int x, int y) at, (int x, int y) from, string kind, (int x, int y) d)
            {
                // Counts the moved tile plus same-kind tiles walking both ways along d, stopping
                // at `from`, since after the swap that cell holds the other tile. E.g. kind K
                // moved to (3,0) from (3,1) with d=(1,0): K at (4,0) and (5,0) gives run 3, a
                // line.
                int run = 1;
                foreach (int sign in new[] { 1, -1 })
                    for (var p = (x: at.x + sign * d.x, y: at.y + sign * d.y); p != from && tiles.TryGetValue(p, out var t) && t.kind == kind; p = (p.x + sign * d.x, p.y + sign * d.y)) run++;
                return run >= 3;
            }
            // This pairs each tile with its right and lower neighbour, so each pair is tried once,
            // and checks both tiles moved along both axes; First throws if no swap makes a line.
            var swap = tiles.Keys.SelectMany(a => new[] { (x: a.x + 1, a.y), (a.x, y: a.y + 1) }.Where(tiles.ContainsKey), (a, b) => (a, b))
                .First(s => new[] { (1, 0), (0, 1) }.Any(d => Line(s.b, s.a, tiles[s.a].kind, d) || Line(s.a, s.b, tiles[s.b].kind, d)));
            // The swap is a drag: press on a's pixel and release on b's. 14 moves left is 15 minus
            // one, since level 1's limit is 15 (MoveConstraint=15 below).
            Run("down " + tiles[swap.a].pixel, "up " + tiles[swap.b].pixel, "wait 3");
            Assert.Contains("txtMoves text \"14\"", SwfInput.Screen());

            MapTests.ReturnToTheMap(progress => progress.UnlockAllLevelToLevelId(4));
            // This takes the last node line reading "N unlocked, S stars at px py"; the tap on it
            // is expected to open level 4.
            string node = Regex.Matches(SwfInput.Screen(), @"  (\d+) unlocked, \d stars at (\d+ \d+)").Last().Groups[2].Value;
            Run("tap " + node, "frames 20");
            Assert.Contains("txtLevelNumber text \"Level 4\"", SwfInput.Screen());
        }

        [Fact]
        public void The_debug_gui_wins_and_loses_a_level_and_answers_nothing_in_a_release_build()
        {
            Engine.Fresh();
            HeadlessPlayer.Release = true;
            Engine.StartGame();
            WaitForPopups();
            Run("gui God Mode");
            // In a release build the GUI shows no buttons, so the click has nothing to hit.
            Assert.Empty(HeadlessPlayer.GuiButtons);

            Engine.StartNewGame();
            WaitForPopups();
            Run("gui Lose");
            // Before God Mode is opened, Lose is not offered, and God Mode is the only button.
            Assert.Equal(new[] { "God Mode" }, HeadlessPlayer.GuiButtons);
            Run("gui God Mode", "gui Lose", "frames 20");
            Assert.StartsWith("== LosePopUp(Clone)", Top());
            Run("click buttonReplayAllWiggle01", "wait 5");
            WaitForPopups();
            Run("gui God Mode", "gui Win1", "frames 20");
            Assert.StartsWith("== WinPopUpFirstTime(Clone)", Top());
            Assert.Equal(1, UserProgressHandler.GetInstance().Controller.GetLevelStar(1));
        }

        [Fact]
        public void The_debug_gui_on_the_map_opens_god_mode_whose_buttons_change_the_player_and_unlocks_up_to_a_typed_level()
        {
            MapTests.ReturnToTheMap(progress =>
            {
                progress.UnlockAllLevelToLevelId(4);
                // The gold bought here gives Empty Gold something to remove; the flag is reset in
                // finally.
                SoomlaStore.TestPurchasesSucceed = true;
                try { StoreInventory.BuyItem("farm.currency.50"); }
                finally { SoomlaStore.TestPurchasesSucceed = false; }
            });
            var items = UserItemHandler.GetInstance().Controller;
            var beans = FarmCubes.getInstance().SoftCurrencyController;
            int beansBefore = beans.GetSoftCurrencyCount();
            Run("gui God Mode", "frames 20");
            Assert.StartsWith("== GodModePopUp(Clone)", Top());
            Run("click buttonOutOfHearts");
            Assert.Equal(0, items.Hearts);
            Run("click buttonFullHeart", "click buttonSoftCurrency", "click buttonEmptyGold");
            // This checks at once that hearts are refilled to 5, soft currency is up by 1000 and
            // gold is down to 0.
            Assert.Equal((5, beansBefore + 1000, 0), (items.Hearts, beans.GetSoftCurrencyCount(), GoldStore.GetGoldLeft()));
            Run("click buttonJumpToLevel", "frames 20");
            Assert.Equal(0, beans.GetSoftCurrencyCount());

            Run("gui God Mode", "frames 20", "click buttonUnlockAllLevels", "wait 3");
            // The map's node lines begin with two spaces, the same form as the regex at the first
            // test's end.
            Assert.Contains("  " + (LevelDataManager.ComingSoonNodeId - 1) + " unlocked", SwfInput.Screen());
            Run("gui God Mode", "frames 20", "click buttonResetProgress", "wait 3");
            Assert.Contains("  2 locked", SwfInput.Screen());

            // Typing 5 unlocks up to level 5 and no further, so node 6 stays locked.
            Run("gui LvUnlock", "gui text 5", "gui Unlock!", "wait 3");
            Assert.Contains("  5 unlocked", SwfInput.Screen());
            Assert.Contains("  6 locked", SwfInput.Screen());
        }
    

        [Fact]
        public void A_swap_that_makes_a_line_plays_its_effect_sounds_and_none_once_effects_are_muted_in_settings_even_after_a_restart()
        {
            Engine.StartNewGame();
            WaitForPopups();
            // Swapping (3,1) and (3,0), the tutorial's move, lines up three sheep.
            Run("wait 2", "down 384 762", "up 384 862", "wait 3");
            // Superset lets other sounds play as well, as long as all three are playing.
            Assert.Superset(new[] { "SheepSelect", "CubeSwitch", "SheepCombine" }.ToHashSet(), SoundsPlaying().ToHashSet());

            // Sound is turned off from the pause menu, and the restart checks that the setting is
            // kept.
            Run("click buttonPause01", "frames 20", "click buttonSound01", "click buttonPlayAll01", "frames 20");
            Engine.Restart();
            WaitForPopups();
            Run("wait 2", "down 384 762", "up 384 862", "wait 3");
            // This shows the swap was made, so the empty sound list below is not caused by a
            // missed move.
            Assert.Contains("txtMoves text \"14\"", SwfInput.Screen());
            Assert.Empty(SoundsPlaying());
        }
    

        [Fact]
        public void With_debug_analytics_starting_winning_and_quitting_a_level_print_their_events_with_their_parameters()
        {
            Engine.Fresh();
            TextReader stdin = Console.In;
            // The script ends with "quit" so that Program.Main returns; standard input is restored
            // in finally for later tests.
            Console.SetIn(new StringReader(string.Join("\n", "wait 10", "gui God Mode", "gui Win1", "frames 20", "click buttonNextAll01",
                "wait 3", "click buttonOk01", "wait 2", "click buttonClaim01", "wait 6", "click buttonPlayAll01", "wait 10",
                "key Escape", "frames 20", "click buttonYes01", "wait 3", "quit")));
            try { Program.Main(new[] { "--debug-analytics" }); }
            finally { Console.SetIn(stdin); }

            string log = Engine.Log.ToString();
            // PUBID is empty here, and each event line ends right after it.
            Assert.Contains("Analytics: 001_PlayLevel, FurthestLevel=001, LevelNumber=001, IsFirstTime=True, PUBID=\n", log);
            Assert.Contains("Analytics: 101_LevelSuccess, FurthestLevel=002, LevelNumber=001, Score=600, MovesUsed=0, MoveConstraint=15, PUBID=\n", log);
            Assert.Contains("Analytics: 106_QuitLevel, FurthestLevel=002, LevelNumber=2, MovesConstraint=20, MovesUsed=0\n", log);
        }
    }
}
