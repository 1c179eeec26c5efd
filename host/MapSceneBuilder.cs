using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace FarmCubesHost
{
    /// <summary>
    /// Builds the map scene of the one world, "AdvScene1": a camera over the map and the SceneHolder
    /// with FarmCubesMapScene, its UserIndicatorHelper and the map's HUD, the scene's prefabs being
    /// blank placeholders with the components and values the code reads. The map master clip and its
    /// hills are the symbols of swf/Map.swf (Assets/Resources/swf/Map.json), the HUD's those of
    /// swf/MapUI.swf.
    ///
    /// Each hill holds one level node, and the slice path runs straight down the screen, so the map
    /// is a column of nodes 200 pixels apart, level 1 at the bottom. At rest on a node (at the start
    /// the last unlocked level's) that node's centre is at screen pixel (384, 512), and level n at
    /// (384, 512 + 200 (n - that level)): a player whose last unlocked level is 4 sees levels 2 to 6
    /// at y 112, 312, 512, 712 and 912. A tap within 80 pixels of a node's centre hits it. A drag
    /// (`down X Y`, then `down X Y2` moves the held mouse, `up X Y2`) moves the map the way the mouse
    /// went, about as far (up to twice as far over several frames, as the map's glide also runs while
    /// the mouse is held), and on a little when released while still moving.
    /// </summary>
    public static class MapSceneBuilder
    {
        const string MapSwf = "swf/Map.swf";
        const string HudSwf = "swf/MapUI.swf";

        public static void Register()
        {
            HeadlessPlayer.RegisterScene("AdvScene1", Build);
        }

        static void Build()
        {
            FarmCubesMapScene scene = Scenes.SceneHolder<FarmCubesMapScene>(Configure);
            Prefabs.PopupManager(scene.transform);
            scene.MainCamera.orthographicSize = 5.12f;
            scene.MainCamera.transform.position = new Vector3(0f, 0f, -10f);
        }

        static void Configure(FarmCubesMapScene scene)
        {
            scene.gameObject.AddComponent<UserIndicatorHelper>();
            MovieClipBehaviour master = Child(scene.transform, "Map").AddComponent<MovieClipBehaviour>();
            master.swf = MapSwf;
            master.symbolName = "Map";
            Set(scene, "mapMaster", master);
            Set(scene, "mapHillTemplate", HeadlessPlayer.NewPrefab("Hill").AddComponent<MovieClipBehaviour>().transform);
            // The host's pick: winning level 5 asks for a rating.
            Set(scene, "RateUsLevels", new List<int> { 5 });
            // Straight down, 20 units a unit of scroll: the hill the map rests on (1.03 / 1.5 along) stands at y 0.
            scene.SlicePath = Child(scene.transform, "SlicePath").AddComponent<BezierSpline>();
            scene.SlicePath.points = new[] { new Vector3(0f, 20.6f, 0f), new Vector3(0f, 10.6f, 0f), new Vector3(0f, 0.6f, 0f), new Vector3(0f, -9.4f, 0f) };
            scene.MoveFriction = 10f;
            scene.LevelNodePrefab = LevelNode();
            scene.UserIndicatorPrefab = UserIndicator();
            scene.FriendIndPrefab = FriendIndicator();

            scene.goldBuyingButton = Hud<GoldBuyingButton>(scene.transform, "GoldBuyingButton");
            scene.soundButtons = Hud<SoundButtons>(scene.transform, "SoundButtons");
            scene.messageCenterButton = Hud<MessageCenterButton>(scene.transform, "MessageCenterButton");
            scene.PUBCenterButton = Hud<PUBCenterButton>(scene.transform, "PUBCenterButton");
            scene.BeanBuyingButton = Hud(scene.transform, "BeanBuyingButton");
            scene.DailyTaskButton = Hud<DailyTaskButton>(scene.transform, "DailyTaskButton");
            Hud<SettingButton>(scene.transform, "SettingButton");
            Hud<HeartBarController>(scene.transform, "HeartBar");

            // The offer buttons wait, hidden, until their bundle starts.
            BundleEventButtonController bundles = Child(scene.transform, "BundleButtons").AddComponent<BundleEventButtonController>();
            bundles.FarmCubeMap = scene;
            scene.StarterPackBundleButton = Hud<StarterPackBundleButton>(bundles.transform, "StarterPackButton");
            scene.StarterPackBundleButton.SetActive(false);
        }

        /// <summary>
        /// A level node: its number, three stars, the box a tap hits, and the animator whose unlock
        /// reaches the state the node waits for after a second.
        /// </summary>
        static GameObject LevelNode()
        {
            GameObject go = HeadlessPlayer.NewPrefab("LevelNode");
            go.AddComponent<BoxCollider>().size = new Vector3(1.6f, 1.6f, 1f);
            LevelNodeNew node = go.AddComponent<LevelNodeNew>();
            node.Text = Child(go.transform, "Text").AddComponent<TextMesh>();
            node.Stars = new[] { Child(go.transform, "Star1"), Child(go.transform, "Star2"), Child(go.transform, "Star3") };
            node.animator = go.AddComponent<Animator>();
            node.animator.Controller.Add(new Animator.Transition { Trigger = "Unlock", Layer = 1, State = "UnlockLevelAnimation.LevelNodeEffect", Delay = 1f });
            return go;
        }

        /// <summary>The player's marker: the picture holders UserIndicator looks up, under the animated "Anim".</summary>
        static GameObject UserIndicator()
        {
            GameObject go = HeadlessPlayer.NewPrefab("UserIndicator");
            go.AddComponent<UserIndicator>();
            GameObject anim = Child(go.transform, "Anim");
            anim.AddComponent<Animator>();
            GameObject bg = Child(anim.transform, "bg");
            Child(bg.transform, "imageHolder");
            Child(bg.transform, "default");
            return go;
        }

        /// <summary>The friends' marker: the box a tap hits, its animator, one picture holder.</summary>
        static Transform FriendIndicator()
        {
            GameObject go = HeadlessPlayer.NewPrefab("FriendIndicator");
            FriendAvatar avatar = go.AddComponent<FriendAvatar>();
            avatar.CollisionBox = go.AddComponent<BoxCollider>();
            GameObject anim = Child(go.transform, "Anim");
            avatar.Anim = anim.AddComponent<Animator>();
            go.AddComponent<UserIndicator>();
            Child(Child(anim.transform, "frame").transform, "bg");
            return go.transform;
        }

        /// <summary>A HUD object: the clip of its symbol, then its script (the clip first, so it exists when the script wakes).</summary>
        static GameObject Hud<T>(Transform parent, string symbol) where T : Component
        {
            GameObject go = Hud(parent, symbol);
            go.AddComponent<T>();
            return go;
        }

        static GameObject Hud(Transform parent, string symbol)
        {
            GameObject go = Child(parent, symbol);
            var clip = go.AddComponent<InteractiveUIMovieClipBehaviour>();
            clip.swf = HudSwf;
            clip.symbolName = symbol;
            return go;
        }

        static GameObject Child(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.parent = parent;
            return go;
        }

        /// <summary>A private serialized field, as the scene file sets it.</summary>
        static void Set(FarmCubesMapScene scene, string field, object value)
        {
            typeof(FarmCubesMapScene).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(scene, value);
        }
    }
}
