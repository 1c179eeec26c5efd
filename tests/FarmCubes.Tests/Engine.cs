using System;
using System.IO;
using System.Linq;
using NorneRel;
using NorneRel.Account;
using NorneRel.Data;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FarmCubesTests
{
    /// <summary>
    /// Starts the engine afresh for a test: no objects, time 0, and a project folder of its own in
    /// the temp folder, whose Assets link to the repository's app files.
    /// </summary>
    static class Engine
    {
        public static StringWriter Log { get; private set; }

        /// <summary>A new player's first start, as the host does it: the start-up scene runs until the first scene is up.</summary>
        public static string StartNewGame()
        {
            string root = Fresh();
            StartGame();
            return root;
        }

        /// <summary>A new player's first start with the host's --online: the server stand-in runs.</summary>
        public static BackendServer StartOnline()
        {
            Fresh();
            BackendServer server = FarmCubesHost.Online.Start();
            StartGame();
            return server;
        }

        public static void StartGame()
        {
            // A static, which the new process a start stands for starts without.
            SoftCurrencyRewardCalculator.ShowPopup = false;
            FarmCubesHost.Scenes.BuildStartup();
            HeadlessPlayer.RunSeconds(3);
            // Online, the start ends when the login and the pull of the account's data have come.
            if (!string.IsNullOrEmpty(CYROTOConfig.inst.InternetCheckURL)) RunUntilLoggedIn(LoginType.OnlineDevice, LoginType.OnlineSocial);
        }

        /// <summary>
        /// Runs frames until done, at most 20 s of game time. The server stand-in answers in real
        /// time, which a busy machine slows; a frame waits for real time only while a request is out.
        /// </summary>
        public static void RunUntil(Func<bool> done)
        {
            for (int frame = 0; frame < 1200 && !done(); frame++) HeadlessPlayer.RunFrame();
        }

        /// <summary>Runs frames until the account is logged in one of these ways and the data center holds its data.</summary>
        public static void RunUntilLoggedIn(params LoginType[] logins)
        {
            RunUntil(() => logins.Contains(Services.GetService<IAccountManager>().LogStatus) && Services.GetService<IDataCenter>().HasInitialized);
        }

        /// <summary>Quits as the player does and starts the game again on the same files.</summary>
        public static void Restart()
        {
            HeadlessPlayer.Quit();
            Log = new StringWriter();
            HeadlessPlayer.Log = Log;
            StartGame();
        }

        public static string Fresh(bool withAppFiles = true)
        {
            HeadlessPlayer.Reset();
            HeadlessPlayer.Release = false;
            FarmCubesHost.Scenes.DebugAnalytics = false;
            string root = Path.Combine(Path.GetTempPath(), "farmcubes-tests", Guid.NewGuid().ToString("N"));
            string assets = Path.Combine(root, "Project", "Assets");
            Directory.CreateDirectory(assets);
            string repositoryAssets = RepositoryAssets();
            foreach (string folder in withAppFiles ? new[] { "StreamingAssets", "Resources" } : new[] { "Resources" })
                if (Directory.Exists(Path.Combine(repositoryAssets, folder)))
                    Directory.CreateSymbolicLink(Path.Combine(assets, folder), Path.Combine(repositoryAssets, folder));
            HeadlessPlayer.DataPath = assets;
            Log = new StringWriter();
            HeadlessPlayer.Log = Log;
            FarmCubesHost.Online.Offline();
            FB.Logout();
            SocialGraph.Reset();
            return root;
        }

        public static string RepositoryAssets()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "FarmCubes.slnx"))) return Path.Combine(dir.FullName, "Assets");
            throw new DirectoryNotFoundException("repository root");
        }
    }
}
