/*
 * Adds two preference points to each cube move when any of its tiles would sit beside a breakable
 * obstacle, as the bridge reports. Exec passes every tile of each cube move to CheckCube.
 * CheckCube asks the board for that tile's adjacent tiles and asks the bridge about each one. The
 * first tile is checked at the opposite end of the move instead of its own position.
 */
using System.Linq;

public class FilterDestroyStandardObstacle : VirtualPlayer.MoveFilter
{
    public FilterDestroyStandardObstacle()
    {
        m_PreferencePoints = 2;

        m_sName = "Destroy Standard Obstacle Filter";
        m_Chance = 100f;
    }

    public override string Name
    {
        get
        {
            return m_sName;
        }

        set
        {
            m_sName = value;
        }
    }

    public override float Chance
    {
        get
        {
            return m_Chance;
        }

        set
        {
            m_Chance = value;
        }
    }

    public bool CheckCube(bool bSwap, IGameTile t, VirtualPlayer.VPlayerBridge bridge, VirtualPlayer.CubesMove Move)
    {
        IGameTile tile = t;

        // With bSwap set, the tile is replaced by the other endpoint: if it equals To, From is
        // checked, otherwise To. For example, a first tile equal to To at (3,4), with From at
        // (3,5), is checked at (3,5).
        if (bSwap)
        {
            if (tile == Move.Move.To)
            {
                tile = Move.Move.From;
            }
            else
            {
                tile = Move.Move.To;
            }
        }

        var board = bridge.GetGameBoard();

        foreach (var adjacentTile in board.AdjacentTiles((int)tile.X, (int)tile.Y))
        {
            if (bridge.IsBreakableObstacle(adjacentTile))
            {
                return true;
            }
        }

        return false;
    }

    public override bool Exec(System.Collections.Generic.List<VirtualPlayer.PossibleMove> Moves, VirtualPlayer.VPlayerBridge bridge)
    {
        var onlyCubes = Moves.Where(m => m is VirtualPlayer.CubesMove).ToList().ConvertAll(m => m as VirtualPlayer.CubesMove);

        // Only index 0 is passed with bSwap true. Any stops at the first tile that finds an
        // obstacle, so each move gains points at most once.
        onlyCubes.Where(m => m.Move.Tiles.Select((t, i) => new { tile = t, index = i }).ToList().Any(it => CheckCube(it.index == 0, it.tile, bridge, m))).ToList().ForEach(m =>
        {
            m.iImportanceLevel += m_PreferencePoints;
        });

        return true;
    }
}
