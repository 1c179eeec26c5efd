using System.Text.RegularExpressions;
using FarmCubesHost;
using UnityEngine;
using Xunit;

namespace FarmCubesTests
{
    public class LevelTests
    {
        static string Hud(string field)
        {
            return Regex.Match(SwfInput.Screen(), field + " text \"([^\"]*)\"").Groups[1].Value;
        }

        [Fact]
        public void A_swap_that_makes_a_line_scores_and_costs_a_move_and_one_that_makes_none_swaps_back_for_free()
        {
            Engine.StartNewGame();
            for (int frame = 0; frame < 600 && PopupManager.PopupsArePresent; frame++) HeadlessPlayer.RunFrame();
            Assert.Equal("15", Hud("txtMoves"));

            // Level 1's bottom row is 0 0 1 0 3 1 3: swapping the tiles (5,7) and (6,7) makes no line.
            Commands.Run("down 584 162");
            Commands.Run("up 684 162");
            HeadlessPlayer.RunSeconds(2);
            Assert.Equal("15", Hud("txtMoves"));
            Assert.Equal("0", Hud("txtScore"));

            // Swapping (2,7) and (3,7) lines up three of animal 0.
            Commands.Run("down 284 162");
            Commands.Run("up 384 162");
            HeadlessPlayer.RunSeconds(3);
            Assert.Equal("14", Hud("txtMoves"));
            Assert.NotEqual("0", Hud("txtScore"));
        }
    }
}
