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
            main.AddComponent<Main>().GoogleAnalytics = new GameObject("GoogleAnalytics").AddComponent<GoogleAnalyticsV3>();
            main.AddComponent<FyberAdsManager>();
            var sound = new GameObject("FarmSoundManager").AddComponent<FarmSoundManager>();
            sound.BGMusic = new FarmSound { Name = "BGMusic", clips = new[] { new AudioClip() } };

            GameSceneBuilder.Register();
            MapSceneBuilder.Register();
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
