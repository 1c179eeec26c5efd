/*
 * Offers the virtual player a move that uses the active PUB on a uniformly random valid tile. Exec
 * queues a CustomMove with importance 5 when the PUB can activate and at least one tile passes
 * ValidateTile. Running the move calls OnMakeMove, which activates the PUB and then either picks a
 * random target or applies the PUB directly when no target is needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VirtualPlayer;
using UnityEngine;

/// <summary>
/// Uses the PUB on a random valid tile.
/// </summary>
public class FilterPUBUsageBasic: MoveFilter
{
    public FilterPUBUsageBasic()
    {
        m_PreferencePoints = 5;
        m_sName            = "Basic PUB Usage";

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
    /// Keeps each tile the active PUB accepts, scanned column by column; callers treat an empty
    /// list as no legal target.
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
            // Valid tiles are gathered again after activation, and an empty result simply skips
            // targeting.
            List<GameTile<Transform>> ValidTiles = GetAllValidTiles(farmScene, ActivePub);
            if (ValidTiles.Count > 0)
            {
                GameTile<Transform> RandomTile = ValidTiles[UnityEngine.Random.Range(0, ValidTiles.Count)];
                ActivePub.PickTarget((int)RandomTile.X, (int)RandomTile.Y);
            }
        }
        else
        {
            ActivePub.ApplyPUB();
        }
    }

    /// <summary>
    /// Reads the scene's ActivePUB again rather than taking Exec's, and reports only whether any
    /// valid tile exists.
    /// </summary>
    bool CheckValidTiles(GameScene gameScene)
    {
        FarmGameScene farmScene = gameScene as FarmGameScene;
        GamePUB ActivePub = farmScene.ActivePUB;
        List<GameTile<Transform>> ValidTiles = GetAllValidTiles(farmScene, ActivePub);

        return ValidTiles.Count > 0;
    }

    public override bool Exec(List<PossibleMove> Moves, VPlayerBridge bridge)
    {
        FarmGameScene farmScene = bridge as FarmGameScene;
        GamePUB ActivePub             = farmScene.ActivePUB;
        
        if (ActivePub.CanActivatePUB() && CheckValidTiles(farmScene))
        {
            CustomMove cMove     = new CustomMove();
            
            cMove.OnMove           += OnMakeMove;
            cMove.iImportanceLevel  = m_PreferencePoints;

            Moves.Add(cMove);
        }

        // Returns true whether or not a move was added.
        return true;
    }
}
