/*
 * Offers the active power-up as an extra candidate move whenever it can be activated and at least
 * one tile is a valid target. Exec creates a CustomMove that calls OnMakeMove when run. It adds 3
 * to the move's base 5 only when the power-up needs a target and a wanted tile exists. When run,
 * OnMakeMove activates the power-up and then applies it or aims it. The target is a tile with an
 * animal for an open objective, or an uncleared objective tile, or failing both a random valid
 * tile. The valid tiles are shuffled before the search, so among several matching tiles a random
 * one is chosen rather than the first by column.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class FilterPUBUsageAimObjective : VirtualPlayer.MoveFilter
{
    public FilterPUBUsageAimObjective()
    {
        m_PreferencePoints = 5;
        m_sName = "Aim objective PUB Usage";
        m_Chance = 70f;
    }

    public override string Name { get { return m_sName; } set { m_sName = value; } }
    public override float Chance { get { return m_Chance; } set { m_Chance = value; } }

    private List<GameTile<UnityEngine.Transform>> GetAllValidTiles(FarmGameScene farmScene, GamePUB ActivePub)
    {
        List<GameTile<UnityEngine.Transform>> tiles = new List<GameTile<UnityEngine.Transform>>();
        foreach (GameTile<UnityEngine.Transform> t in farmScene.GameBoard.AllTilesByColumn())
        {
            if (ActivePub.ValidateTile(t, null))
            {
                tiles.Add(t);
            }
        }
        return tiles;
    }
    public void OnMakeMove(VirtualPlayer.VPlayerBridge bridge)
    {
        FarmGameScene scene = bridge as FarmGameScene;
        GamePUB ActivePub = scene.ActivePUB;
        ActivePub.ActivatePUB();
        if (ActivePub.IsTargetRequired())
        {
            
            // Recomputed after ActivatePUB rather than taken from Exec; with no valid tiles
            // nothing is targeted.
            List<GameTile<UnityEngine.Transform>> ValidTiles = GetAllValidTiles(scene, ActivePub);
            if (ValidTiles.Count > 0)
            {
                // Ordering by a fresh random value per tile shuffles the list, so PickBestTile's
                // first match is a random match.
                List<GameTile<UnityEngine.Transform>> ValidTilesShuffle = ValidTiles.OrderBy(t => UnityEngine.Random.value).ToList();
                GameTile<UnityEngine.Transform> Pick = PickBestTile(scene, ValidTilesShuffle);

                // If no tile matches, any valid tile is used; the upper bound of Random.Range is
                // exclusive.
                GameTile<UnityEngine.Transform> Use = (Pick != null) ? Pick : ValidTilesShuffle[UnityEngine.Random.Range(0, ValidTilesShuffle.Count)];
                ActivePub.PickTarget((int)Use.X, (int)Use.Y);
            }
        }
        else
        {
            ActivePub.ApplyPUB();
        }
    }

    private GameTile<UnityEngine.Transform> PickBestTile(FarmGameScene scene, List<GameTile<UnityEngine.Transform>> ValidTiles)
    {
        GameTile<UnityEngine.Transform> tile = null;
        foreach (GameTile<UnityEngine.Transform> t in ValidTiles)
        {
            Tile boardTile;

            Cube cube = GameScene.GetCubeFromGameTile(t, 1, out boardTile);
            AnimalCube animal = cube as AnimalCube;
            ObjectiveTile ot = boardTile as ObjectiveTile;
            // Parsed as (wanted animal) or (objective tiles not cleared, ObjectiveTile present and
            // its Level above 0).
            if (animal != null && scene.farmLevelData.collectAnimalObjectives.Any(x => x.Completed == false && x.Type == animal.Type) ||
                (!scene.IsObjectiveTilesCleared() && ot != null && ot.Level > 0))
            {
                tile = t;
                break;
            }
        }

        return tile;
    }

    public override bool Exec(List<VirtualPlayer.PossibleMove> Moves, VirtualPlayer.VPlayerBridge bridge)
    {
        FarmGameScene FarmScene = bridge as FarmGameScene;
        GamePUB pub = FarmScene.ActivePUB;

        List<GameTile<UnityEngine.Transform>> ValidTiles = GetAllValidTiles(FarmScene, pub);

        // Unlike the advanced filter, this offer is made during farm frenzy too.
        if (pub.CanActivatePUB() && ValidTiles.Count > 0)
        {
            VirtualPlayer.CustomMove Pub = new VirtualPlayer.CustomMove();
            Pub.OnMove += OnMakeMove;
            Pub.iImportanceLevel = m_PreferencePoints;
            // Powers that need no target keep the base 5 points; the 3-point bonus needs both a
            // target requirement and a matching tile.
            if (pub.IsTargetRequired())
            {
                GameTile<UnityEngine.Transform> BestTile = PickBestTile(FarmScene, ValidTiles);
                if (BestTile != null)
                {
                    Pub.iImportanceLevel += 3;
                }
            }
            Moves.Add(Pub);

        }
        return true;
    }
}
