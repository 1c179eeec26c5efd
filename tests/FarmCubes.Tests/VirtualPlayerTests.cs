/*
 * Tests the virtual player: the autoplay command's printed report, an Agent playing a PUB move,
 * and each move filter's choice on small boards. The autoplay test captures Console output and
 * checks it against a pattern. The PUB test fills the meter and steps frames until the PUB reports
 * it has ended. The filter test first writes JSON boards under the host's data path. Preferred
 * then loads each board into one scene, fills the meter, waits until a move is possible, runs one
 * filter over every possible swap and names the moves it scored above zero.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FarmCubesHost;
using JsonFx.Json;
using UnityEngine;
using VirtualPlayer;
using Xunit;

namespace FarmCubesTests
{
    public class VirtualPlayerTests
    {
        [Fact]
        public void Autoplay_plays_level_1_to_its_end_and_prints_its_statistics_and_refuses_a_level_the_pack_lacks()
        {
            Engine.Fresh();
            // The original writer is restored in finally, so a throwing command cannot leave later
            // tests writing into this StringWriter.
            TextWriter stdout = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Commands.Run("autoplay 1");
                Commands.Run("autoplay 99");
            }
            finally
            {
                Console.SetOut(stdout);
            }

            // Requires at least one move, 1 to 3 stars and the score objective out of 600.
            Assert.Matches(@"^autoplay 1 \(Level001\): cleared\r?\nmoves [1-9]\d*, PUB moves \d+, score \d+, stars [1-3]\r?\nobjective Score: \d+/600\r?\n", output.ToString());
            Assert.Contains("filter Deepest Combination Filter: ", output.ToString());
            // The refusal is the last thing printed, ending with the platform newline that
            // Console's WriteLine uses.
            Assert.EndsWith("autoplay 99: the level pack has no such level" + Environment.NewLine, output.ToString());
        }

        [Fact]
        public void A_PUB_move_chosen_by_the_PUB_filters_is_played_and_counted()
        {
            Engine.Fresh();
            FarmGameScene scene = GameSceneBuilder.BuildStandAlone("Level001");
            HeadlessPlayer.RunFrame();
            // With only the basic PUB filter at a chance of 100, the agent should choose the PUB
            // once the meter is full.
            var agent = new Agent(scene, new List<MoveFilter> { new FilterPUBUsageBasic { Chance = 100f } }, new List<int>());
            var states = new List<GamePUB.GamePUBState>();
            // Records every PUB state so the loop can stop on PUBEnded and the test can check that
            // PUBApplied happened.
            scene.ActivePUB.PUBStateChanged += states.Add;
            Assert.True(agent.Play("Level001"));
            scene.ActivePUB.DebugFillBar(100);

            // At most 600 frames: each one gives the agent a turn, then advances the game.
            for (int frame = 0; frame < 600 && !states.Contains(GamePUB.GamePUBState.PUBEnded); frame++)
            {
                agent.Turn();
                HeadlessPlayer.RunFrame();
            }

            // No swaps and one custom move: the PUB was the only move played.
            Assert.Equal(new[] { 0, 1 }, new[] { agent.Moves, agent.CustomMoves });
            Assert.Equal(1, agent.Choices["Basic PUB Usage"]);
            Assert.Contains(GamePUB.GamePUBState.PUBApplied, states);
            Assert.Contains(GamePUB.GamePUBState.PUBEnded, states);
            Assert.False(scene.ActivePUB.MeterIsFull());
        }

        /// <summary>
        /// Boards in the game's board-file format, 7 x 6, rows top first. Their only moves line up
        /// chickens (animal 0) on row 0 or 2, (2,y)&gt;(3,y), cows (animal 1) on row 5, (2,5)&gt;(3,5),
        /// and on the crop board turkeys on row 0, from (5,0).
        /// </summary>
        static readonly string[] Animals = { "0 0 4 0 2 3 4", "4 5 2 3 4 5 2", "2 3 4 5 2 3 4", "4 5 2 3 4 5 2", "2 3 4 5 2 3 4", "1 1 2 1 4 5 2" };
        /// <summary>
        /// Same rows as Animals, except the chicken line moves down to row 2 and row 0 is replaced,
        /// leaving room above it for the crop obstacles.
        /// </summary>
        static readonly string[] Crops = { "2 3 4 5 5 3 5", "4 5 2 3 4 5 2", "0 0 4 0 2 3 4", "4 5 2 3 4 5 2", "2 3 4 5 2 3 4", "1 1 2 1 4 5 2" };

        /// <summary>The first chicken is at level 3; a wall stands between the first two chickens; wheat is above the chickens' line, corn above the cows'.</summary>
        static readonly string[] Levels = { "3 1 1 1 1 1 1", "1 1 1 1 1 1 1", "1 1 1 1 1 1 1", "1 1 1 1 1 1 1", "1 1 1 1 1 1 1", "1 1 1 1 1 1 1" };
        static readonly string[] Wall = { "1 0 0 0 0 0 0" };
        /// <summary>
        /// Rows 1 and 4 hold obstacles, sitting above the chicken line on row 2 and the cow line on
        /// row 5.
        /// </summary>
        static readonly string[] CropObstacles = { "", "-1 -1 6", "", "", "13", "" };

        [Fact]
        public void Each_filter_prefers_the_moves_its_rule_names()
        {
            Engine.Fresh(withAppFiles: false);
            // The last two arguments are the corn and wheat objectives, so only the Wheat and Corn
            // boards ask for crops.
            Board("Animals", Animals, null, null, Levels, 0, 0);
            Board("Walls", Animals, null, Wall, null, 0, 0);
            Board("Wheat", Crops, CropObstacles, null, null, 0, 1);
            Board("Corn", Crops, CropObstacles, null, null, 1, 0);
            FarmGameScene scene = GameSceneBuilder.BuildStandAlone("Animals");
            // PUB type used by the PUB filters' scoring in this scene.
            scene.m_StandalonePUBType = PUBType.BombAnything;
            HeadlessPlayer.RunFrame();

            Assert.Equal("2,5>3,5", Preferred(scene, "Walls", new FilterDeepestCombination()));
            // A list with no swap in it leaves it nothing to score.
            Assert.True(new FilterDeepestCombination().Exec(new List<PossibleMove>(), scene));
            Assert.Equal("2,0>3,0", Preferred(scene, "Animals", new FilterChainCombination()));
            Assert.Equal("2,0>3,0", Preferred(scene, "Animals", new FilterAnimalCubesObjective()));
            Assert.Equal("2,0>3,0", Preferred(scene, "Walls", new FilterDestroyStandardWall()));
            Assert.Equal("2,2>3,2", Preferred(scene, "Wheat", new FilterCollectWheat()));
            Assert.Equal("2,5>3,5", Preferred(scene, "Corn", new FilterCollectCorn()));
            // On the corn board both the chicken and the cow line sit under an obstacle row, so
            // both swaps score.
            Assert.Equal("2,2>3,2 2,5>3,5", Preferred(scene, "Corn", new FilterDestroyStandardObstacle()));
            // With the meter full, the PUB filters offer the PUB; an animal the objective needs (or
            // one it does not) on the board adds 3.
            Assert.Equal("PUB5", Preferred(scene, "Animals", new FilterPUBUsageBasic()));
            Assert.Equal("PUB8", Preferred(scene, "Animals", new FilterPUBUsageAdvance()));
            Assert.Equal("PUB8", Preferred(scene, "Animals", new FilterPUBUsageAimObjective()));
            Assert.Equal("PUB8", Preferred(scene, "Animals", new FilterPUBUsageAvoidObjective()));
            // The agent counts each filter's choices by its Name.
            Assert.Equal(11, Autoplay.Filters().Select(filter => filter.Name).Distinct().Count());
        }

        /// <summary>
        /// Writes name.json with 10 moves, a score objective of 100000, all tiles present and an
        /// objective of 5 level-1 chickens. The file must exist before LoadLevel asks for that
        /// name.
        /// </summary>
        static void Board(string name, string[] cubes, string[] obstacles, string[] walls, string[] levels, int corn, int wheat)
        {
            string folder = Path.Combine(HeadlessPlayer.DataPath, "StreamingAssets", "LevelData", "Boards");
            Directory.CreateDirectory(folder);
            var board = new Dictionary<string, object>
            {
                ["levelData"] = new GameScene.BasicLevelData
                {
                    movesAvailable = 10, scoreObjective = 100000, boardTilesData = cubes.Select(row => "1 1 1 1 1 1 1").ToArray(),
                    boardCubesData = cubes, boardObstaclesData = obstacles, boardWallsData = walls
                },
                ["farmLevelData"] = new FarmGameScene.FarmLevelData
                {
                    boardCubesLevelData = levels, collectCornObjective = corn, collectWheatObjective = wheat,
                    collectAnimalObjectives = new List<FarmGameScene.AnimalCollectionData> { new FarmGameScene.AnimalCollectionData { Name = "ChickenCube", Required = 5, Level = 1 } },
                    collectEggcellentObjectives = new List<FarmGameScene.EggcellentCollectionData>()
                }
            };
            File.WriteAllText(Path.Combine(folder, name + ".json"), JsonWriter.Serialize(board));
        }

        /// <summary>The moves (From&gt;To) the filter gives points to, on the board loaded through the bridge.</summary>
        static string Preferred(FarmGameScene scene, string board, MoveFilter filter)
        {
            Assert.True(scene.LoadLevel(board));
            // Refilled on every load so the PUB filters always see a full meter.
            scene.ActivePUB.DebugFillBar(100);
            // Waits up to 300 frames for the board to settle before moves are listed.
            for (int frame = 0; frame < 300 && !scene.CanMakeMove(); frame++) HeadlessPlayer.RunFrame();
            var moves = new List<PossibleMove>();
            scene.FindAllPossibleMoves(move => moves.Add(new CubesMove { Move = move }));
            filter.Exec(moves, scene);
            // Only moves the filter scored above zero count; Distinct collapses repeated names
            // such as equal PUB entries.
            return string.Join(" ", moves.Where(m => m.iImportanceLevel > 0).Select(Name).Distinct());
        }

        static string Name(PossibleMove move)
        {
            // Any move that is not a CubesMove is treated as the PUB and named by its score.
            IGameBoard.Move swap = move is CubesMove ? ((CubesMove)move).Move : null;
            return swap == null ? "PUB" + move.iImportanceLevel : swap.From.X + "," + swap.From.Y + ">" + swap.To.X + "," + swap.To.Y;
        }
    }
}
