/*
 * Plays one level of the level pack with the virtual player and prints how it went. Run finds the
 * level by its number, resets the headless player, builds the stand-alone level scene and runs one
 * frame before creating an Agent with the game's move filters and the level's score target. After
 * Play accepts the board, the agent takes one turn per frame until it ends or game time reaches
 * the limit. The outcome, counts, objectives and per-filter choices are then printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JsonFx.Json;
using UnityEngine;
using VirtualPlayer;

namespace FarmCubesHost
{
    /// <summary>
    /// The autoplay command: the virtual player plays a level of the pack in the stand-alone level
    /// scene, opened on its own as the editor would open it, with all the game's move filters.
    /// </summary>
    public static class Autoplay
    {
        /// <summary>Game time after which a level still running is given up.</summary>
        const float TimeLimit = 600f;

        /// <summary>
        /// Builds a new list of new filter instances on each call, so each Agent gets filters of
        /// its own.
        /// </summary>
        public static List<MoveFilter> Filters()
        {
            return new List<MoveFilter>
            {
                new FilterCollectCorn(), new FilterCollectWheat(), new FilterDeepestCombination(),
                new FilterChainCombination(), new FilterAnimalCubesObjective(), new FilterDestroyStandardObstacle(),
                new FilterDestroyStandardWall(), new FilterPUBUsageBasic(), new FilterPUBUsageAdvance(),
                new FilterPUBUsageAimObjective(), new FilterPUBUsageAvoidObjective()
            };
        }

        public static void Run(string levelNumber)
        {
            int id;
            FCLevelData level = null;
            if (int.TryParse(levelNumber, out id))
            {
                // The pack is read and deserialized again on every run, and the first level with a
                // matching id is taken, or null if none matches.
                level = JsonReader.Deserialize<FCLevelData[]>(FileManager.LoadAppFile("LevelData/LevelDataPack.json")).FirstOrDefault(l => l.id == id);
            }

            // Reached both by text that is not a number, such as "abc" or the empty string, and by
            // a number the pack lacks.
            if (level == null)
            {
                Console.WriteLine("autoplay " + levelNumber + ": the level pack has no such level");
                return;
            }

            HeadlessPlayer.Reset();
            FarmGameScene scene = GameSceneBuilder.BuildStandAlone(level.boardName);
            // The scene gets one frame of its own before the agent is built on it.
            HeadlessPlayer.RunFrame();
            var agent = new Agent(scene, Filters(), level.scoreTarget);
            if (!agent.Play(level.boardName))
            {
                Console.WriteLine("autoplay " + levelNumber + ": no board " + level.boardName);
                return;
            }

            // Time.time is game time, so the limit is 600 seconds of play, not wall-clock time.
            while (!agent.Ended && Time.time < TimeLimit)
            {
                agent.Turn();
                HeadlessPlayer.RunFrame();
            }

            // "given up" means the loop stopped on the time limit; only an ended game reads
            // Cleared.
            Console.WriteLine("autoplay " + levelNumber + " (" + level.boardName + "): " + (!agent.Ended ? "given up" : agent.Cleared ? "cleared" : "failed"));
            Console.WriteLine("moves " + agent.Moves + ", PUB moves " + agent.CustomMoves + ", score " + agent.Score + ", stars " + agent.Stars);
            foreach (CollectedStat objective in agent.Objectives)
                Console.WriteLine("objective " + objective.Name + ": " + objective.Collected + "/" + objective.Required);
            foreach (KeyValuePair<string, int> choice in agent.Choices)
                Console.WriteLine("filter " + choice.Key + ": " + choice.Value + " of the moves played");
        }
    }
}
