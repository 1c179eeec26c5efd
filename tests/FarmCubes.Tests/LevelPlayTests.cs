/*
 * Plays single levels, each on a fresh engine per Play call, and checks the HUD, the lose and
 * pause popups and the boosters. Play loads the level with optional data edits and an active
 * booster, then Settle waits for popups and falling tiles to end. Swap asks the scene for its
 * possible moves, picks the best under a score function and plays it as a drag in screen pixels.
 * Slots reads the goal slots back from the screen dump, so assertions compare what the HUD shows.
 */
using System.Linq;
using System.Text.RegularExpressions;
using BundleType = BundleEventData.BundleType;
using FarmCubesHost;
using UnityEngine;
using Xunit;

namespace FarmCubesTests
{
    /// <summary>Playing a level: its goals on the HUD, the frenzy's eggs, the booster, the ways out of it.</summary>
    public class LevelPlayTests
    {
        /// <summary>That level started with the booster, its opening popups gone, its bombs off.</summary>
        static FarmGameScene Play(int level, PUBType? pub = null, System.Action<FCLevelData> data = null)
        {
            Engine.StartNewGame();
            // Edits go to the loaded level data before the level is selected, so the scene is
            // built from them.
            data?.Invoke((FCLevelData)LevelDataManager.GetLevelDataById(level));
            if (pub != null) FarmCubes.getInstance().PubCenterController.ActivatePUB(pub.Value);
            LevelDataManager.SelectLevelById(level);
            M3SceneManager.GetInstance().LoadScene("GameScene");
            HeadlessPlayer.RunSeconds(3);
            Settle();
            FarmGameScene scene = Object.FindObjectOfType<FarmGameScene>();
            // Off, as the level's data can set it: bombs make long chains, and the tests wait for a level's end.
            scene.farmLevelData.disableBombs = true;
            return scene;
        }

        static void Settle()
        {
            // First waits out any open popups, then, up to 600 frames each, until the scene
            // accepts a move or a popup opens, as at a level's end.
            for (int frame = 0; frame < 600 && PopupManager.PopupsArePresent; frame++) HeadlessPlayer.RunFrame();
            var scene = Object.FindObjectOfType<FarmGameScene>();
            for (int frame = 0; frame < 600 && !scene.CanMakeMove() && !PopupManager.PopupsArePresent; frame++) HeadlessPlayer.RunFrame();
        }

        /// <summary>
        /// Score functions for Swap: an animal cube's level, or a grass tile's level, and 0 for any
        /// other tile.
        /// </summary>
        static int Level(IGameTile t) => (GameScene.GetCubeFromGameTile((GameTile<Transform>)t) as AnimalCube)?.Level ?? 0;
        static int Grass(IGameTile t) => (GameScene.GetTileFromObject(((GameTile<Transform>)t).UserData) as ObjectiveTile)?.Level ?? 0;

        /// <summary>Plays the line-making swap (as the hint finds them) whose line's tiles score most, and waits until the board has settled.</summary>
        static void Swap(FarmGameScene scene, System.Func<IGameTile, int> score)
        {
            IGameBoard.Move best = null;
            // A found move replaces best only if its tiles score strictly more, so ties keep the
            // first found.
            scene.FindAllPossibleMoves(m => best = best == null || m.Tiles.Sum(score) > best.Tiles.Sum(score) ? m : best);
            // Column X maps to pixel 84 + 100X and row Y to 862 - 100Y; e.g. from (3,1) to (3,0)
            // is down 384 762, up 384 862.
            MapTests.Run($"down {84 + 100 * best.From.X} {862 - 100 * best.From.Y}", $"up {84 + 100 * best.To.X} {862 - 100 * best.To.Y}", "frames 10");
            Settle();
        }

        /// <summary>The goal slots as the HUD shows them: "LABEL COUNT" each.</summary>
        static string[] Slots()
        {
            // Each match pairs a goal0N clip's label with the txtCount line below it; the count
            // may be empty, leaving a trailing space.
            return Regex.Matches(SwfInput.Screen(), "goal0\\d clip @(\\w+)\n *txtCount text \"(\\d*)\"").Select(m => m.Groups[1].Value + " " + m.Groups[2].Value).ToArray();
        }

        [Fact]
        public void An_eggcellent_level_is_cleared_by_a_farm_frenzy_whose_egg_the_hud_counts()
        {
            FarmGameScene scene = Play(7);
            scene.MaxChain = 2;
            // Up to 30 swaps, each chosen for the highest sum of animal levels in its line.
            for (int move = 0; move < 30 && !scene.LevelCleared(); move++) Swap(scene, Level);

            Assert.True(scene.LevelCleared());
            MapTests.Run("wait 1");
            Assert.Equal("ChickenCube_Egg_Level1 0", Slots()[0]);
        }

        [Fact]
        public void A_level_lost_with_one_of_its_two_eggs_collected_shows_only_the_other_on_the_lose_screen()
        {
            // Level 7 has no sheep, so its sheep egg stays uncollected.
            FarmGameScene scene = Play(7, null, level => level.collectEggcellentObjectives.Add(
                new FarmGameScene.EggcellentCollectionData { Name = "SheepCube", Required = 1, EggcellentCount = 2 }));
            // A chicken chain's frenzy lays its egg.
            scene.spawnCollectIcon(scene.cubePrefabs[0].GetComponent<AnimalCube>().CollectPrefab, Vector3.zero);
            // The chicken's objective is first in the list; the added sheep objective stays
            // incomplete.
            Assert.True(scene.farmLevelData.collectEggcellentObjectives[0].Completed);

            MapTests.Run("wait 2", "gui God Mode", "gui Lose");
            for (int frame = 0; frame < 600 && !PopupManager.PopupsArePresent; frame++) HeadlessPlayer.RunFrame();
            MapTests.Run("frames 60");
            Assert.StartsWith("== LosePopUp(Clone)", MapTests.Top());
            Assert.Contains("animationFailObjectives01 clip @objectiveWithSlots1\n", SwfInput.Screen());
            // Only the sheep egg is listed; the second slot shows the empty clip.
            Assert.Matches("objectiveSlot1 clip @SheepCube_Egg_Level2\n *objectiveSlot2 clip @empty\n", SwfInput.Screen());
        }

        [Fact]
        public void After_a_won_level_is_replayed_the_hud_counts_all_its_grass_and_the_pause_button_opens_the_pause_menu()
        {
            FarmGameScene scene = Play(4);
            // Up to 25 swaps favouring grass, then up to 3600 frames for the end popup.
            for (int move = 0; move < 25 && !scene.LevelCleared(); move++) Swap(scene, Grass);
            for (int frame = 0; frame < 3600 && !PopupManager.PopupsArePresent; frame++) HeadlessPlayer.RunFrame();
            MapTests.Run("frames 30", "click buttonReplayAll01", "wait 2", "click buttonPlayAll01", "wait 3");
            Settle();
            // The replayed level shows its full grass count of 6, not what was left at the end of
            // the first play.
            Assert.Equal("Grass 6", Slots()[0]);
            MapTests.Run("click buttonPause01", "frames 20");
            Assert.StartsWith("== PauseMenuPopup(Clone)", MapTests.Top());
        }

        [Fact]
        public void A_booster_without_a_target_leaves_the_level_playable_one_with_targets_counts_on_the_hud_once_settled_and_its_avatar_shows()
        {
            FarmGameScene scene = Play(6, PUBType.RemoveRock);
            Transform avatar = Object.FindObjectOfType<PUBAvatar>().transform;
            Assert.Equal(new[] { "RemoveRock" }, Enumerable.Range(0, avatar.childCount).Select(avatar.GetChild).Where(c => c.gameObject.activeSelf).Select(c => c.name));
            MapTests.Run("gui God Mode", "gui Activate", "click buttonPUB01", "frames 30");
            // Level 6 gives this booster no target; it stays ready and the board still takes
            // moves.
            Assert.True(scene.ActivePUB.CanActivatePUB());
            Assert.True(scene.CanMakeMove());

            scene = Play(14, PUBType.RemoveRock);
            // Level 14 starts with 6 rocks in the first of six slots, the rest empty with no
            // count.
            Assert.Equal(new[] { "HeavyBlocker_hp1 6", "empty ", "empty ", "empty ", "empty ", "empty " }, Slots());
            MapTests.Run("gui God Mode", "gui Activate", "click buttonPUB01", "wait 4");
            Settle();
            int rocks = scene.GameBoard.AllTilesByRow().Count(t => GameScene.GetCubeFromGameTile(t) is Blocker);
            // At least one rock is gone, and the HUD must show the same count as the board once
            // settled.
            Assert.InRange(rocks, 0, 5);
            Assert.Equal("HeavyBlocker_hp1 " + rocks, Slots()[0]);
        }

        [Fact]
        public void A_booster_aimed_at_mud_with_no_animal_under_it_breaks_the_mud_and_ends()
        {
            // Both boosters are played on level 24, each after a fresh start.
            foreach (PUBType pub in new[] { PUBType.MudRemover, PUBType.BombAnything })
            {
                FarmGameScene scene = Play(24, pub);
                var states = new System.Collections.Generic.List<GamePUB.GamePUBState>();
                scene.ActivePUB.PUBStateChanged += states.Add;
                MapTests.Run("gui God Mode", "gui Activate", "click buttonPUB01");
                // Level 24 has mud at (1,3); the animal under it is gone, as when nothing can fall into its place.
                Tile tile = GameScene.GetTileFromObject(scene.GameBoard[1, 3].UserData);
                Object.Destroy(tile.GetObject(1).gameObject);
                tile.SetObject(null, 1);
                // Column 1, row 3 is pixel (84 + 100, 862 - 300) = (184, 562).
                MapTests.Run("tap 184 562", "wait 8");
                Assert.Contains(GamePUB.GamePUBState.PUBEnded, states);
                // Nothing is left on layer 0 of (1,3) once the booster has ended.
                Assert.Null(GameScene.GetCubeFromGameTile(scene.GameBoard[1, 3], 0));
            }
        }

        [Fact]
        public void A_new_player_who_loses_level_1_and_quits_is_on_the_map()
        {
            Engine.StartNewGame();
            Settle();
            // Loses the first level, which a new game starts in, then closes the lose popup.
            MapTests.Run("gui God Mode", "gui Lose", "frames 60", "click buttonCloseAll01", "wait 3");
            Assert.NotNull(GameObject.Find("SceneHolder").GetComponent<FarmCubesMapScene>());
        }

        [Fact]
        public void The_starter_pack_button_and_its_popup_show_the_same_remaining_hours()
        {
            MapTests.ReturnToTheMap(progress =>
            {
                progress.UnlockAllLevelToLevelId(4);
                // The pack is started before the restart, so its timer runs on the restarted map.
                BundlePackageManager.StartBundle(BundleType.StarterPack);
            });
            string Hours() => Regex.Match(SwfInput.Screen(), "txtTimerHours text \"(\\d+)\"").Groups[1].Value;
            string button = Hours();
            MapTests.Run("click StarterPackButton:buttonInvisible01", "frames 20");
            Assert.StartsWith("== StarterPackPopup(Clone)", MapTests.Top());
            // A fresh starter pack shows 47 hours on the button, and the popup must show the same.
            Assert.Equal("47", button);
            Assert.Equal(button, Hours());
        }
    }
}
