using System;
using System.Linq;
using UnityEngine;

namespace FarmCubesHost
{
    /// <summary>
    /// Starts the game as the Unity player would: builds the start-up scene, then runs the commands
    /// read from stdin, one a line, until quit or the end of input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            HeadlessPlayer.Release = args.Contains("--release");
            Scenes.DebugAnalytics = args.Contains("--debug-analytics");
            if (args.Contains("--online")) Online.Start(); else Online.Offline();
            Scenes.BuildStartup();
            string line;
            while (!HeadlessPlayer.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (!Commands.Run(line)) break;
            }
            HeadlessPlayer.Quit();
            return 0;
        }
    }
}
