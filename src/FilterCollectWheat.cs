/*
 * Scores cube moves by counting blockers whose name contains "StandardBlocker_A" beside the tiles
 * they involve, while the wheat objective is still open. Exec sends each tile of each cube move
 * through CheckCube, which adds the neighbour count directly to the move's importance. Every move
 * left with positive importance then gets m_PreferencePoints - 1 more.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FilterCollectWheat : VirtualPlayer.MoveFilter
{
    public FilterCollectWheat()
    {
        m_PreferencePoints = 3;
        m_sName = "Collect Wheat Filter";
        m_Chance = 100f;
    }

    public override string Name { get { return m_sName; } set { m_sName = value; } }
    public override float Chance { get { return m_Chance; } set { m_Chance = value; } }

    public void CheckCube(bool bSwap, GameTile<Transform> t, FarmGameScene scene, VirtualPlayer.CubesMove Move)
    {
        IGameTile gt = t;
        // Index 0 is the swapped tile: it is replaced by the other endpoint of the move (From if
        // it equals To, otherwise To), so the neighbours counted are those of the cell it moves
        // into.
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
                nPriority += blocker.name.Contains("StandardBlocker_A") ? 1 : 0;
            }
        }
        // The neighbour count is always made, but it is added only while
        // CollectWheatObjectiveCleared returns false.
        if (scene.CollectWheatObjectiveCleared() == false)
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

        // Example: one matching blocker beside each of two tiles on a move at 0 gives 2, then 3 -
        // 1 = 2, for 4; any importance already on the move also passes this test.
        CubesMoves.Where(m => m.iImportanceLevel > 0).ToList().ForEach(m =>
        {
            m.iImportanceLevel += m_PreferencePoints - 1;
        });
        return true;
    }
}
