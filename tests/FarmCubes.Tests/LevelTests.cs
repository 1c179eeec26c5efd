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

            // Once the animals have landed, the tutorial's swap, (3,1) up to (3,0), lines up three sheep;
            // its next step ends on OK.
            HeadlessPlayer.RunSeconds(2);
            Commands.Run("down 384 762");
            Commands.Run("up 384 862");
            HeadlessPlayer.RunSeconds(3);
            Assert.Equal("14", Hud("txtMoves"));
            string score = Hud("txtScore");
            Assert.NotEqual("0", score);
            Commands.Run("click buttonOK");
            HeadlessPlayer.RunSeconds(1);

            // Level 1's bottom row is 0 0 1 0 3 1 3: swapping the tiles (5,7) and (6,7) makes no line.
            Commands.Run("down 584 162");
            Commands.Run("up 684 162");
            HeadlessPlayer.RunSeconds(2);
            Assert.Equal("14", Hud("txtMoves"));
            Assert.Equal(score, Hud("txtScore"));
        }
    }
}
