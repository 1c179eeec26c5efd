/*
 * Offers the virtual player a move that uses the active PUB, scored higher when a valid target
 * holds an animal that no unfinished collect objective needs. Exec queues a CustomMove whose
 * OnMove runs OnMakeMove, but only when the PUB can activate and at least one tile is valid.
 * OnMakeMove activates the PUB, then either applies it directly or targets a shuffled
 * objective-free animal tile, falling back to any valid tile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VirtualPlayer;
using UnityEngine;

/// <summary>
/// Uses the PUB, preferring animal tiles that are not needed by an unfinished objective.
/// </summary>
public class FilterPUBUsageAvoidObjective : MoveFilter
{
    public FilterPUBUsageAvoidObjective()
    {
        m_PreferencePoints = 5;
        m_sName            = "Avoid objective PUB Usage";

        m_Chance = 70.0f;
    }

    public override string Name
    {
        get { return m_sName; }
        set { m_sName = value; }
    }

    public override float Chance
    {
        get { return m_Chance; }
        set { m_Chance = value; }
    }

    /// <summary>
    /// Scans every board tile column by column and keeps those the active PUB accepts; an empty
    /// list means the PUB has no legal target.
    /// </summary>
    List<GameTile<Transform>> GetAllValidTiles(FarmGameScene farmScene, GamePUB ActivePub)
    {
        List<GameTile<Transform>> ValidTiles = new List<GameTile<Transform>>();
        foreach (GameTile<Transform> t in farmScene.GameBoard.AllTilesByColumn())
        {
            if (ActivePub.ValidateTile(t))
            {
                ValidTiles.Add(t);
            }
        }

        return ValidTiles;
    }

    public void OnMakeMove(VPlayerBridge bridge)
    {
        FarmGameScene farmScene = bridge as FarmGameScene;
        GamePUB ActivePub = farmScene.ActivePUB;
        ActivePub.ActivatePUB();

        if (ActivePub.IsTargetRequired())
        {
            List<GameTile<Transform>> ValidTiles = GetAllValidTiles(farmScene, ActivePub);
            if (ValidTiles.Count > 0)
            {
                // Shuffling first makes PickBestTile's first-match choice random among equally
                // suitable tiles, instead of always favouring the first column.
                List<GameTile<Transform>> RandomTiles = ValidTiles.OrderBy(t => UnityEngine.Random.value).ToList();
                GameTile<Transform> BestTile = PickBestTile(farmScene, RandomTiles);
                // When no animal tile is objective-free, any valid tile is taken uniformly at
                // random.
                GameTile<Transform> RandomTile = BestTile == null ? RandomTiles[UnityEngine.Random.Range(0, RandomTiles.Count)] : BestTile;
                
                ActivePub.PickTarget((int)RandomTile.X, (int)RandomTile.Y);
            }
        }
        else
        {
            ActivePub.ApplyPUB();
        }
    }

    /// <summary>
    /// Returns the first tile holding an AnimalCube whose type matches no uncompleted
    /// collect-animal objective, or null; non-animal cubes are skipped, and with no open objectives
    /// any animal qualifies.
    /// </summary>
    private GameTile<Transform> PickBestTile(FarmGameScene scene, List<GameTile<Transform>> ValidTiles)
    {
        GameTile<Transform> SelectedTile = null;

        foreach (GameTile<Transform> t in ValidTiles)
        {
            Cube cube = GameScene.GetCubeFromGameTile(t);
            AnimalCube animal = cube as AnimalCube;

            if (animal != null && !scene.farmLevelData.collectAnimalObjectives.Any(x => !x.Completed && x.Type == animal.Type))
            {
                SelectedTile = t;
                break;
            }
        }

        return SelectedTile;
    }
    

    public override bool Exec(List<PossibleMove> Moves, VPlayerBridge bridge)
    {
        FarmGameScene farmScene = bridge as FarmGameScene;

        GamePUB ActivePub             = farmScene.ActivePUB;
        List<GameTile<Transform>> ValidTiles = GetAllValidTiles(farmScene, ActivePub);
        
        if (ActivePub.CanActivatePUB() && ValidTiles.Count > 0)
        {
            CustomMove cMove     = new CustomMove();
            
            cMove.OnMove           += OnMakeMove;
            cMove.iImportanceLevel  = m_PreferencePoints;

            if (ActivePub.IsTargetRequired())
            {
                // Only whether a best tile exists matters here, so the unshuffled list is enough;
                // a hit raises importance from 5 to 8.
                GameTile<Transform> BestTile = PickBestTile(farmScene, ValidTiles);
                if (BestTile != null)
                    cMove.iImportanceLevel += 3;
            }

            Moves.Add(cMove);
        }

        // Returns true on every path, whether or not a move was added.
        return true;
    }
}
