using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FarmCubes.Tests
{
    /// <summary>
    /// Starts the engine afresh for a test: no objects, time 0, and a project folder of its own in
    /// the temp folder, whose Assets link to the repository's app files.
    /// </summary>
    static class Engine
    {
        public static StringWriter Log { get; private set; }

        public static string Fresh()
        {
            HeadlessPlayer.Reset();
            HeadlessPlayer.Release = false;
            string root = Path.Combine(Path.GetTempPath(), "farmcubes-tests", Guid.NewGuid().ToString("N"));
            string assets = Path.Combine(root, "Project", "Assets");
            Directory.CreateDirectory(assets);
            string repositoryAssets = RepositoryAssets();
            foreach (string folder in new[] { "StreamingAssets", "Resources" })
                if (Directory.Exists(Path.Combine(repositoryAssets, folder)))
                    Directory.CreateSymbolicLink(Path.Combine(assets, folder), Path.Combine(repositoryAssets, folder));
            HeadlessPlayer.DataPath = assets;
            Log = new StringWriter();
            HeadlessPlayer.Log = Log;
            return root;
        }

        static string RepositoryAssets()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "FarmCubes.slnx"))) return Path.Combine(dir.FullName, "Assets");
            throw new DirectoryNotFoundException("repository root");
        }
    }
}
