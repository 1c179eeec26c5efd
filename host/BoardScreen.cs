using System.Linq;
using System.Text;
using pumpkin.display;
using UnityEngine;

namespace FarmCubesHost
{
    /// <summary>
    /// The part of the screen that is not uniSWF clips, printed after them: where a tap or a swap
    /// goes. In a level, each board tile that holds something, with the screen pixel of its centre:
    ///   (X, Y) at PX PY: KIND LEVEL[, KIND LEVEL][, grass LEVEL][, hint][, hand]
    /// its occupant, then what covers it (a cage, mud, hay), grass still to collect, "hint" while
    /// the animal stands on its hint animation, and "hand" on the two tiles of the swap that a
    /// tutorial step shows. On the map, each level node:
    ///   NUMBER locked|unlocked|coming soon, N stars at PX PY
    /// </summary>
    public static class BoardScreen
    {
        public static string Print()
        {
            var text = new StringBuilder();
            var level = Object.FindObjectOfType<GameScene>();
            if (level != null && level.GameBoard != null)
            {
                text.Append("== board: (X, Y) at PX PY: KIND LEVEL, ...\n");
                foreach (GameTile<Transform> gameTile in level.GameBoard.AllTilesByRow())
                {
                    Tile tile = GameScene.GetTileFromObject(gameTile.UserData);
                    if (tile == null || !tile.IsNormal) continue;
                    var objects = new[] { 1, 0 }.Select(layer => GameScene.GetCubeFromObject(tile.GetObject(layer))).Where(cube => cube != null)
                        .Select(cube => cube.name.Replace("(Clone)", "") + " " + Level(cube)).ToList();
                    var grass = tile as ObjectiveTile;
                    if (grass != null && grass.Level > 0) objects.Add("grass " + grass.Level);
                    if (Hint(GameScene.GetCubeFromObject(tile.GetObject(1)))) objects.Add("hint");
                    if (Hand(level as FarmGameScene, (int)gameTile.X, (int)gameTile.Y)) objects.Add("hand");
                    if (objects.Count == 0) continue;
                    text.Append("  (").Append(gameTile.X).Append(", ").Append(gameTile.Y).Append(") at ")
                        .Append(Pixel(level.MainCamera, tile.transform.position)).Append(": ").Append(string.Join(", ", objects)).Append('\n');
                }
            }
            var map = Object.FindObjectOfType<FarmCubesMapScene>();
            if (map != null && map.LevelNodeButtons != null)
            {
                text.Append("== map: NUMBER STATE, N stars at PX PY\n");
                foreach (LevelNodeNew node in map.LevelNodeButtons)
                {
                    string number = node.Text.text;
                    string state = number == LevelDataManager.ComingSoonNodeId.ToString() ? "coming soon" : node.IsLocked ? "locked" : "unlocked";
                    text.Append("  ").Append(number).Append(' ').Append(state).Append(", ").Append(node.StarCount).Append(" stars at ")
                        .Append(Pixel(map.MainCamera, node.transform.position)).Append('\n');
                }
            }
            return text.ToString();
        }

        static int Level(Cube cube)
        {
            var animal = cube as AnimalCube;
            return animal != null ? animal.Level : cube is Blocker blocker ? blocker.Level : 0;
        }

        /// <summary>An animal whose clip stands on its "Hint" label, which GameScene plays on the tiles of a move it hints.</summary>
        static bool Hint(Cube cube)
        {
            var clip = cube is AnimalCube ? cube.GetComponent<MovieClipBehaviour>() : null;
            return clip != null && clip.stage != null && clip.stage.numChildren > 0
                && clip.stage.getChildAt(0) is MovieClip root && root.currentLabel == "Hint";
        }

        /// <summary>A tile of the swap that the current tutorial step's hand shows, while the step takes it.</summary>
        static bool Hand(FarmGameScene level, int x, int y)
        {
            if (level == null || level.farmTutorialController == null || !level.farmTutorialController.HaveTutorialSegments()) return false;
            TutorialMask mask = level.farmTutorialController.TutorialSegments[0].Mask;
            return mask.readyForInput && mask.validCoords.Exists(c => c.x == x && c.y == y);
        }

        /// <summary>The screen pixel a point shows at through the orthographic camera (the inverse of ScreenPointToRay).</summary>
        static string Pixel(Camera camera, Vector3 position)
        {
            Vector3 eye = camera.transform.position;
            double x = ((position.x - eye.x) / (camera.orthographicSize * camera.aspect) + 1) / 2 * Screen.width;
            double y = ((position.y - eye.y) / camera.orthographicSize + 1) / 2 * Screen.height;
            return (int)System.Math.Round(x) + " " + (int)System.Math.Round(y);
        }
    }
}
