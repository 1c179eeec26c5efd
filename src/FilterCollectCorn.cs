/*
 * Scores cube moves by counting blockers whose name contains "StandardBlocker_B" next to the tiles
 * they involve, but only while the corn objective is open. Exec passes every tile of every cube
 * move to CheckCube, which adds one point per such neighbouring blocker straight into the move's
 * importance. A second pass then gives each move whose importance is positive m_PreferencePoints -
 * 1 more points.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FilterCollectCorn : VirtualPlayer.MoveFilter
{
    public FilterCollectCorn()
    {
        m_PreferencePoints = 3;
        m_sName = "Collect Corn Filter";
        m_Chance = 100f;
    }

    public override string Name { get { return m_sName; } set { m_sName = value; } }
    public override float Chance { get { return m_Chance; } set { m_Chance = value; } }

    public void CheckCube(bool bSwap, GameTile<Transform> t, FarmGameScene scene, VirtualPlayer.CubesMove Move)
    {
        IGameTile gt = t;
        // The first tile of a move (index 0) is judged from the opposite end: if it is the To
        // tile, the neighbours of From are counted, otherwise those of To. Later tiles are judged
        // where they stand.
        if (bSwap)
        {
            if (gt == Move.Move.To)
            {
                gt = Move.Move.From;
            }
            else
            {
                gt = Move.Move.To;
            }
        }

        int nPriority = 0;
        GameBoard<Transform> board = scene.GameBoard;
        foreach (GameTile<Transform> Adj in board.AdjacentTiles((int)gt.X, (int)gt.Y))
        {
            Cube cube = GameScene.GetCubeFromGameTile(Adj);
            FarmBlocker blocker = cube as FarmBlocker;
            if (blocker != null)
            {
                nPriority += blocker.name.Contains("StandardBlocker_B") ? 1 : 0;
            }
        }
        // Blocker points are added only while the corn objective is still open.
        if (scene.CollectCornObjectiveCleared() == false)
        {
            Move.iImportanceLevel += nPriority;
        }
    }

    public override bool Exec(List<VirtualPlayer.PossibleMove> Moves, VirtualPlayer.VPlayerBridge bridge)
    {
        FarmGameScene FarmScene = bridge as FarmGameScene;

        var CubesMoves = Moves.Where(m => m is VirtualPlayer.CubesMove).ToList().ConvertAll(m => m as VirtualPlayer.CubesMove);

        CubesMoves.ForEach(m =>
        {
            m.Move.Tiles.Select((t, i) => new { tile = t, index = i }).ToList().ForEach(it =>
            {
                CheckCube(it.index == 0, it.tile as GameTile<Transform>, FarmScene, m);
            });
        });

        // The test reads the move's total importance, so points set before this filter count too.
        // Example: two matching blockers beside the swapped tile on a move at 0 give 2, then 3 - 1
        // = 2 more, for 4.
        CubesMoves.Where(m => m.iImportanceLevel > 0).ToList().ForEach(m =>
        {
            m.iImportanceLevel += m_PreferencePoints - 1;
        });
        return true;
    }
}
