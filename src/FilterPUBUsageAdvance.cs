/*
 * Offers the active power-up as an extra candidate move when it can be activated, at least one
 * tile is a valid target and the scene is not in farm frenzy. Exec builds a CustomMove whose
 * OnMove handler is OnMakeMove, so activation and targeting happen only when that move is run.
 * OnMakeMove activates the power-up and then applies it directly or aims it. The target is the
 * first valid tile, in column order, holding a wanted animal or an uncleared objective tile, or
 * else a random valid tile. GetAllValidTiles and PickBestTile serve both Exec and OnMakeMove.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class FilterPUBUsageAdvance : VirtualPlayer.MoveFilter
{
    public FilterPUBUsageAdvance()
    {
        m_PreferencePoints = 5;
        m_sName = "Advanced PUB Usage";
        m_Chance = 70f;
    }

    public override string Name { get { return m_sName; } set { m_sName = value; } }
    public override float Chance { get { return m_Chance; } set { m_Chance = value; } }

    private List<GameTile<UnityEngine.Transform>> GetAllValidTiles(FarmGameScene farmScene, GamePUB ActivePub)
    {
        List<GameTile<UnityEngine.Transform>> tiles = new List<GameTile<UnityEngine.Transform>>();
        // Tiles keep the order AllTilesByColumn yields, and PickBestTile walks that order, so the
        // earliest match wins.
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
            // Valid tiles are recomputed here, after ActivatePUB, instead of reusing the list from
            // Exec; if none remain, no target is picked.
            List<GameTile<UnityEngine.Transform>> ValidTiles = GetAllValidTiles(scene, ActivePub);
            if (ValidTiles.Count > 0)
            {
                GameTile<UnityEngine.Transform> Pick = PickBestTile(scene, ValidTiles);
                
                // Random.Range with integer bounds excludes the upper bound, so the index runs
                // from 0 to Count - 1.
                GameTile<UnityEngine.Transform> Use = (Pick != null) ? Pick : ValidTiles[UnityEngine.Random.Range(0, ValidTiles.Count)];
                ActivePub.PickTarget((int)Use.X, (int)Use.Y);
            }
        }
        else
        {
            ActivePub.ApplyPUB();
        }
    }

    private GameTile<UnityEngine.Transform> PickBestTile( FarmGameScene scene, List<GameTile<UnityEngine.Transform>> ValidTiles)
    {
        GameTile<UnityEngine.Transform> tile = null;
        foreach (GameTile<UnityEngine.Transform> t in ValidTiles)
        {
            Tile boardTile;

            Cube cube = GameScene.GetCubeFromGameTile(t, 1, out boardTile);
            AnimalCube animal = cube as AnimalCube;
            ObjectiveTile ot = boardTile as ObjectiveTile;
            // Since && binds tighter than ||, this reads as: a wanted animal, or (objective tiles
            // not cleared and the board tile is an ObjectiveTile above level 0).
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

        if (pub.CanActivatePUB() && ValidTiles.Count > 0 && !FarmScene.IsInFarmFrenzy())
        {
            GameTile<UnityEngine.Transform> BestTile = PickBestTile(FarmScene, ValidTiles);

            VirtualPlayer.CustomMove Pub = new VirtualPlayer.CustomMove();
            Pub.OnMove += OnMakeMove;
            // The offered move scores 5, or 8 when PickBestTile finds a target.
            Pub.iImportanceLevel = m_PreferencePoints;
            if(BestTile != null)
            {
                Pub.iImportanceLevel += 3;
            }
            Moves.Add(Pub);
            
        }
        return true;
    }
}
