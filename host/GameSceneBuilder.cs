using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace FarmCubesHost
{
    /// <summary>
    /// Builds the level scene, "GameScene": a camera over the board and the SceneHolder with
    /// FarmGameScene and the level's HUD (GameboardUI, PUBUI), the scene's prefabs being blank
    /// placeholders with the components and values the code reads. The animals' and blockers' clips are the symbols of swf/GameBoard.swf
    /// (Assets/Resources/swf/GameBoard.json).
    ///
    /// The camera looks at the middle of the 7 x 8 board with one tile 100 pixels wide: the centre of
    /// tile (x, y) is at screen pixel (84 + 100 x, 862 - 100 y).
    /// </summary>
    public static class GameSceneBuilder
    {
        const string BoardSwf = "swf/GameBoard.swf";

        internal static readonly string[] Animals = { "ChickenCube", "CowCube", "GoatCube", "PigCube", "SheepCube", "TurkeyCube" };

        /// <summary>The obstacles in the order of the board files' indices (and of the popups' obstacle labels).</summary>
        static readonly string[] Obstacles =
        {
            "HeavyBlocker_hp1", "HeavyBlocker_hp2", "HeavyBlocker_hp3", "HeavyCage_hp1", "HeavyCage_hp2", "Mud",
            "StandardBlocker_A_hp1", "StandardBlocker_A_hp2", "StandardBlocker_A_hp3", "StandardBlocker_A_hp4",
            "StandardBlocker_A_hp5", "StandardBlocker_A_hp6", "MovingBlocker", "StandardBlocker_B_hp1", "HayBlocker"
        };

        /// <summary>The effects by FarmGameScene's prefab indices, with how long each shows (0: until the code removes it).</summary>
        static readonly KeyValuePair<string, float>[] Effects =
        {
            Fx("VerticalBomb", 0.5f), Fx("HorizontalBomb", 0.5f), Fx("SuperBomb", 0.5f), Fx("CrossBomb", 0.5f), Fx("Unused4", 0.5f),
            Fx("UpgradeProjectile", 0f), Fx("BlastAll", 0.5f), Fx("ChickenExplosion", 0.5f), Fx("CowExplosion", 0.5f),
            Fx("GoatExplosion", 0.5f), Fx("PigExplosion", 0.5f), Fx("SheepExplosion", 0.5f), Fx("TurkeyExplosion", 0.5f),
            Fx("Unused13", 0.5f), Fx("Unused14", 0.5f), Fx("Unused15", 0.5f), Fx("StarProjectile", 0f), Fx("WinEffect", 1.5f),
            Fx("FarmFrenzyEffect", 1.5f), Fx("Unused19", 0.5f), Fx("BonusEffect", 1f), Fx("ShuffleEffect", 1f),
            Fx("SmokePuff", 0.5f), Fx("FrontSwapRope", 0.5f), Fx("BackSwapRope", 0.5f), Fx("SplashWater", 0f),
            Fx("HighlightBackGlow", 0f), Fx("TargetLock", 0.5f), Fx("FrontFartingEffect", 0.5f), Fx("BlackMask", 0f),
            Fx("UfoSuckRays", 0.5f)
        };

        const int SplashWaterIndex = 25;
        const int SmokePuffIndex = 22;

        public static void Register()
        {
            HeadlessPlayer.RegisterScene("GameScene", () => Build(Configure));
        }

        /// <summary>
        /// The level scene opened on its own, as the stand-alone mode (the virtual player's) runs it:
        /// StandAlone and FastPlay set and the board named before the scene starts; the scene then
        /// activates its m_StandalonePUBType itself. Beside it only the UI camera its popups use and the
        /// uniSWF classes its HUD's views name.
        /// </summary>
        public static FarmGameScene BuildStandAlone(string levelName)
        {
            Scenes.RegisterLinkages();
            new GameObject("UICamera") { tag = "UICamera" }.AddComponent<Camera>();
            // The board's clock runs, as at the start of a session (a level entered from the map sets
            // it in Init).
            M3Time.TimeScale = 1f;
            return Build(scene =>
            {
                Configure(scene);
                scene.StandAlone = true;
                scene.FastPlay = true;
                scene.LevelName = levelName;
            });
        }

        static FarmGameScene Build(System.Action<FarmGameScene> configure)
        {
            FarmGameScene scene = Scenes.SceneHolder(configure);
            Prefabs.PopupManager(scene.transform);
            scene.MainCamera.orthographicSize = 5.12f;
            scene.MainCamera.transform.position = new Vector3(3f, -3.5f, -10f);
            return scene;
        }

        static void Configure(FarmGameScene scene)
        {
            Hud<GameboardUIController>(scene, "GameboardUI");
            PubAvatar(Hud<PUBUIController>(scene, "PUBUI"));
            scene.cubePrefabs = Animals.Select((name, i) => AnimalPrefab(name, i + 1)).ToArray();
            scene.obstaclePrefabs = Obstacles.Select(ObstaclePrefab).ToArray();
            scene.fxPrefabs = Effects.Select((fx, i) => i == SplashWaterIndex ? SwfEffectPrefab(fx.Key) : EffectPrefab(fx.Key, fx.Value)).ToArray();
            scene.tilePrefab = HeadlessPlayer.NewPrefab("Tile").AddComponent<Tile>().transform;
            FarmObjectiveTile grass = HeadlessPlayer.NewPrefab("GrassTile").AddComponent<FarmObjectiveTile>();
            grass.CollectPrefab = Icon("GrassIcon");
            scene.objectiveTilePrefab = grass.transform;
            scene.wallPrefab = HeadlessPlayer.NewPrefab("Wall").AddComponent<Wall>().transform;
            scene.wheatPrefabsNamePrefix = "StandardBlocker_A";
            scene.cornPrefabsNamePrefix = "StandardBlocker_B";
            scene.BreakObstacleFxPrefabs = new[] { "HeavyBlocker", "HeavyCage", "Mud", "StandardBlocker_A", "StandardBlocker_B", "MovingBlocker", "HayBlocker" }
                .Select(name => new FarmGameScene.BreakObstacleFx { name = name, prefabIndex = SmokePuffIndex }).ToArray();
        }

        /// <summary>An animal: its clip, the clip's controller, the animator that jumps it in a shuffle, the cube.</summary>
        static Transform AnimalPrefab(string name, int type)
        {
            GameObject go = HeadlessPlayer.NewPrefab(name);
            Clip(go, name);
            go.AddComponent<CubeSwfController>().animations = new string[0];
            go.AddComponent<Animator>().Controller = new List<Animator.Transition>
            {
                new Animator.Transition { Trigger = "Shuffle", Layer = 0, State = "Base Layer.ShuffleJump", Event = "OnShuffleJumpedUp", Delay = 0.2f },
                new Animator.Transition { Trigger = "Shuffle", Layer = 0, State = "Base Layer.Idle", Event = "OnShuffleJumpedDown", Delay = 0.4f }
            };
            AnimalCube cube = go.AddComponent<AnimalCube>();
            string animal = name.Replace("Cube", "");
            cube.Type = type;
            cube.RandomIdleAnimationNames = new[] { "Turn" };
            cube.selectSound = animal + "Select";
            cube.combineSound = animal + "Combine";
            cube.escalateSound01 = "Escalate01";
            cube.escalateSound02 = "Escalate02";
            cube.escalateSound03 = "Escalate03";
            cube.escalateSound04 = "Escalate04";
            cube.CollectPrefab = Icon(animal + "Icon");
            return go.transform;
        }

        /// <summary>A blocker: its clip with one stop frame per level it can lose, and its rules.</summary>
        static Transform ObstaclePrefab(string name)
        {
            GameObject go = HeadlessPlayer.NewPrefab(name);
            Clip(go, name);
            go.AddComponent<SwfController>().animations = new string[0];
            FarmBlocker blocker = name == "Mud" ? go.AddComponent<MudBlocker>()
                : name == "HayBlocker" ? go.AddComponent<HayBlocker>()
                : name == "MovingBlocker" ? (FarmBlocker)go.AddComponent<WolfCube>()
                : go.AddComponent<FarmBlocker>();
            int hp = name.Contains("_hp") ? int.Parse(name.Substring(name.LastIndexOf("_hp") + 3)) : 1;
            bool covers = name.StartsWith("HeavyCage") || name == "Mud" || name == "HayBlocker";
            bool crop = name.StartsWith("StandardBlocker");
            blocker.MaxBlockerLevel = hp;
            blocker.StateNames = Enumerable.Range(0, hp + 1)
                .Select(i => new StateInfo { StateName = i == 0 ? "Intact" : "Hit" + i, IsStopFrame = true }).ToArray();
            blocker.IsCombinable = name.StartsWith("HeavyCage") || name == "Mud";
            blocker.BreakableByBlast = true;
            blocker.BreakableByCombineRadius = crop || name == "HayBlocker";
            blocker.IsBreakableByChainReaction = covers;
            blocker.IsBreakableByBlastUpgradeRadius = crop;
            blocker.BaseScore = covers ? 100 : 150;
            blocker.collectPrefab = Icon(name + "Icon");
            return go.transform;
        }

        /// <summary>An effect drawn for a while and then gone, or kept until the code removes it.</summary>
        static Transform EffectPrefab(string name, float lifeTime)
        {
            GameObject go = HeadlessPlayer.NewPrefab(name);
            if (lifeTime > 0f)
            {
                go.AddComponent<Bomb>().lifeTime = lifeTime;
            }

            return go.transform;
        }

        /// <summary>An effect whose clip reports "destroy" and "complete" (the mud remover waits for both).</summary>
        static Transform SwfEffectPrefab(string name)
        {
            GameObject go = HeadlessPlayer.NewPrefab(name);
            Clip(go, name);
            go.AddComponent<SwfController>().animations = new string[0];
            go.AddComponent<SWFEffect>();
            return go.transform;
        }

        /// <summary>A part of the level's HUD, under the SceneHolder so it goes with the scene.</summary>
        static T Hud<T>(FarmGameScene scene, string symbol) where T : Component
        {
            var go = new GameObject(symbol);
            go.transform.parent = scene.transform;
            var clip = go.AddComponent<InteractiveUIMovieClipBehaviour>();
            clip.swf = "swf/" + symbol + ".swf";
            clip.symbolName = symbol;
            return go.AddComponent<T>();
        }

        /// <summary>The active booster's character under the booster HUD: a child per PUB type, the active one shown.</summary>
        static void PubAvatar(PUBUIController pubUI)
        {
            var avatar = new GameObject("PUBAvatar");
            avatar.transform.parent = pubUI.transform;
            foreach (string type in System.Enum.GetNames(typeof(PUBType)))
            {
                var child = new GameObject(type);
                child.transform.parent = avatar.transform;
                child.SetActive(false);
            }

            typeof(PUBAvatar).GetField("pubUIController", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(avatar.AddComponent<PUBAvatar>(), pubUI);
        }

        static void Clip(GameObject go, string symbol)
        {
            MovieClipBehaviour clip = go.AddComponent<MovieClipBehaviour>();
            clip.swf = BoardSwf;
            clip.symbolName = symbol;
        }

        static GameObject Icon(string name)
        {
            return HeadlessPlayer.NewPrefab(name);
        }

        static KeyValuePair<string, float> Fx(string name, float lifeTime)
        {
            return new KeyValuePair<string, float>(name, lifeTime);
        }
    }
}
