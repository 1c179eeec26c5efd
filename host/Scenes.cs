using System.Collections.Generic;
using System.Linq;
using pumpkin.display;
using UnityEngine;

namespace FarmCubesHost
{
    /// <summary>
    /// Builds the scenes in code, as the Unity editor's scene files would hold them: the start-up
    /// scene, and a builder for each scene the game loads. Prefabs are blank placeholders that carry
    /// only the components and values the code reads.
    /// </summary>
    public static class Scenes
    {
        /// <summary>The host's --debug-analytics: the start-up scene's Main has EnableDebugAnalytics set.</summary>
        public static bool DebugAnalytics;

        public static void BuildStartup()
        {
            RegisterLinkages();
            var camera = new GameObject("Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            var uiCamera = new GameObject("UICamera") { tag = "UICamera" };
            uiCamera.AddComponent<Camera>();

            var main = new GameObject("Main");
            var sceneManager = main.AddComponent<M3SceneManager>();
            sceneManager.MiniLoaderPerfab = MiniLoader();
            main.AddComponent<ExtraMiniLoaderHelper>().MiniLoaderPerfab = MiniLoader();
            Main game = main.AddComponent<Main>();
            game.GoogleAnalytics = new GameObject("GoogleAnalytics").AddComponent<GoogleAnalyticsV3>();
            game.EnableDebugAnalytics = DebugAnalytics;
            main.AddComponent<FyberAdsManager>();
            main.AddComponent<PushNotificationManager>();
            var soundObject = new GameObject("FarmSoundManager");
            soundObject.SetActive(false);
            var sound = soundObject.AddComponent<FarmSoundManager>();
            sound.BGMusic = new FarmSound { Name = "BGMusic", clips = new[] { new AudioClip() } };
            sound.Sounds = SoundNames().Select(name => new FarmSound { Name = name, clips = new[] { new AudioClip { name = name } } }).ToArray();
            soundObject.SetActive(true);

            GameSceneBuilder.Register();
            MapSceneBuilder.Register();
            TutorialPrefabs.Register();
        }

        /// <summary>
        /// The sound table: the names the code plays, the chain steps 2 to 9, each PUB's activation,
        /// and the animals' sounds that GameSceneBuilder gives the cubes. Each clip is blank, named as its sound.
        /// </summary>
        static IEnumerable<string> SoundNames()
        {
            var names = new List<string>
            {
                "BlastCross", "BlastHorizontal", "BlastSuperFive", "BlastVertical", "BonusIn", "BonusOut", "CompensationSpawn",
                "Corn", "CubeDeselect", "CubeStage4explosion", "CubeSwitch", "FCSidePanelIn", "FCSidePanelOut", "FarmFrenzy",
                "HintAnimation", "LoseMusic", "NextButton", "PopupBriefingScreen", "PopupSound", "Puff", "Rock", "Shuffle",
                "UpgradePUB", "Wheat1", "Wheat2"
            };
            names.AddRange(Enumerable.Range(2, 8).Select(step => "ChainStep0" + step));
            names.AddRange(new[] { "BillyTheKid", "UfoMoo", "ChickNorris", "Porkarella", "CaptSplash" }.Select(pub => pub + "Activate"));
            names.AddRange(GameSceneBuilder.Animals.Select(cube => cube.Replace("Cube", "")).SelectMany(animal => new[] { animal + "Select", animal + "Combine" }));
            names.AddRange(Enumerable.Range(1, 4).Select(step => "Escalate0" + step));
            return names;
        }

        /// <summary>The uniSWF classes that the SWF views name by kind, as the player has them before any scene.</summary>
        public static void RegisterLinkages()
        {
            MovieClipPlayer.registerGlobalLinkage(typeof(SWFButton));
            MovieClipPlayer.registerGlobalLinkage(typeof(SWFScrollArea));
        }

        static Transform MiniLoader()
        {
            GameObject loader = HeadlessPlayer.NewPrefab("MiniLoader");
            loader.AddComponent<M3MiniLoader>();
            return loader.transform;
        }

        /// <summary>
        /// What every scene the scene manager loads holds: a "Camera" and a "SceneHolder" with the
        /// scene's script, whose MainCamera is that camera. The script's fields are set before it
        /// wakes, as a scene file's are.
        /// </summary>
        public static T SceneHolder<T>(System.Action<T> configure = null) where T : M3BaseScene
        {
            var camera = new GameObject("Camera") { tag = "MainCamera" };
            var holder = new GameObject("SceneHolder");
            holder.SetActive(false);
            var scene = holder.AddComponent<T>();
            scene.MainCamera = camera.AddComponent<Camera>();
            if (configure != null) configure(scene);
            holder.SetActive(true);
            return scene;
        }
    }
}
