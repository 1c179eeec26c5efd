/*
 * Drives the game headlessly with scripted input and checks which tutorial speech bubble appears
 * in the screen dump. The level 1 test starts a fresh player and checks the hand markers on the
 * hinted pair. It then checks that another swap is refused, that the hinted swap spends a move,
 * that OK closes the bubble and logs the analytics event, and that replaying the won level shows
 * no tutorial. The level 6 test unlocks levels up to 6 and follows the bubble from activating the
 * PUB to using it. Each step is a MapTests.Run command list followed by assertions on the fresh
 * screen text.
 */
using FarmCubesHost;
using Xunit;

namespace FarmCubesTests
{
    /// <summary>The tutorials of the board files' farmTutorialData, with their steps as host/TutorialPrefabs.cs builds them.</summary>
    public class TutorialTests
    {
        /// <summary>
        /// Called anew in every assertion instead of being kept in a variable, so each check reads
        /// the screen as it is after the latest Run.
        /// </summary>
        static string Screen()
        {
            return SwfInput.Screen();
        }

        [Fact]
        public void A_new_players_level_1_shows_its_first_move_takes_only_that_swap_ends_on_OK_and_shows_nothing_once_passed()
        {
            Engine.Fresh();
            // Set before StartGame so the tutorial's finish event is written to Engine.Log, where
            // the test looks for it later.
            Scenes.DebugAnalytics = true;
            Engine.StartGame();
            MapTests.Run("wait 2");
            Assert.StartsWith("== SpeechBubble (swf/Tutorial.swf:Level001Move)", MapTests.Top());
            Assert.Contains("(3, 0) at 384 862: CowCube 1, hand\n", Screen());
            Assert.Contains("(3, 1) at 384 762: SheepCube 1, hand\n", Screen());

            // A line-making swap elsewhere, (2,7) with (3,7), is refused.
            MapTests.Run("down 284 162", "up 384 162", "wait 2");
            // The count staying at 15 shows the swap outside the hint was not taken.
            Assert.Contains("txtMoves text \"15\"", Screen());

            // Drags the sheep at 384 762 onto the cow at 384 862, the pair marked with the hand,
            // and waits for the cascade.
            MapTests.Run("down 384 762", "up 384 862", "wait 3");
            Assert.Contains("txtMoves text \"14\"", Screen());
            Assert.Contains("== SpeechBubble (swf/Tutorial.swf:Level001Button)", Screen());
            // The hand markers are gone once the hinted move is made.
            Assert.DoesNotContain(", hand", Screen());
            MapTests.Run("click buttonOK", "wait 1");
            Assert.DoesNotContain("SpeechBubble", Screen());
            Assert.Contains("Analytics: 602_FinishTutorialLevel1", Engine.Log.ToString());
            // With the bubble closed, the swap refused earlier is now accepted and spends a move.
            MapTests.Run("down 284 162", "up 384 162", "wait 3");
            Assert.Contains("txtMoves text \"13\"", Screen());

            // Passed, level 1 plays again from the map with no tutorial.
            MapTests.WinTheLevel(3);
            // Clears the win dialogs and reward, then Escape leaves for the map.
            MapTests.Run("click buttonOk01", "wait 2", "click buttonClaim01", "wait 8", "key Escape", "frames 20");
            MapTests.Run("tap 384 312", "frames 20", "click buttonPlayAll01", "wait 5");
            Assert.Contains("txtMoves text \"15\"", Screen());
            Assert.DoesNotContain("SpeechBubble", Screen());
            MapTests.Run("down 284 162", "up 384 162", "wait 3");
            Assert.Contains("txtMoves text \"14\"", Screen());
        }

        [Fact]
        public void Level_6s_tutorial_fills_the_new_PUB_and_advances_as_the_player_activates_it_and_it_is_used()
        {
            // The callback edits the saved progress before the map is shown, so level 6 is open
            // and analytics are logged.
            MapTests.ReturnToTheMap(progress =>
            {
                progress.UnlockAllLevelToLevelId(6);
                Scenes.DebugAnalytics = true;
            });
            MapTests.Run("tap 384 512", "frames 20", "click buttonOk01", "wait 2", "click buttonPlayAll01", "wait 5");
            Assert.StartsWith("== SpeechBubble (swf/Tutorial.swf:Level006ActivatePUB)", MapTests.Top());

            // Activating the PUB moves the bubble on; the later wait lets the PUB be used and the
            // bubble close.
            MapTests.Run("click buttonPUB01", "wait 0.5");
            Assert.Contains("== SpeechBubble (swf/Tutorial.swf:Level006UsePUB)", Screen());
            MapTests.Run("wait 5");
            Assert.DoesNotContain("SpeechBubble", Screen());
            Assert.Contains("Analytics: 612_FinishTutorialLevel6", Engine.Log.ToString());
            Assert.DoesNotContain("Exception", Engine.Log.ToString());
        }
    }
}
