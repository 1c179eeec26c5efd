/*
 * Adds two preference points to each cube move whose tiles include an orthogonally adjacent pair
 * with a wall between them, as the bridge reports. Non-cube moves score nothing. Exec always
 * returns true.
 */
using System.Linq;

public class FilterDestroyStandardWall : VirtualPlayer.MoveFilter
{
    public FilterDestroyStandardWall()
    {
        m_PreferencePoints = 2;

        m_sName = "Destroy Standard Wall Filter";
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

    public bool CheckMove(VirtualPlayer.VPlayerBridge bridge, VirtualPlayer.PossibleMove Move)
    {
        var onlyCube = Move as VirtualPlayer.CubesMove;

        if (onlyCube == null)
        {
            return false;
        }

        // The tiles are copied into a new list, so replacing Tiles[0] below does not change the
        // move's own collection.
        var Tiles = new System.Collections.Generic.List<IGameTile>(onlyCube.Move.Tiles);

        // The first tile is swapped for the opposite end of the move before pairing.
        if (Tiles[0] == onlyCube.Move.To)
        {
            Tiles[0] = onlyCube.Move.From;
        }
        else
        {
            Tiles[0] = onlyCube.Move.To;
        }

        // Builds ordered pairs of distinct tiles that match in one coordinate and differ by
        // exactly 1 in the other. Each neighbouring pair therefore appears twice, for example
        // (2,3)-(2,4) and (2,4)-(2,3).
        var pairs = Tiles.SelectMany(i => Tiles, (i, j) => new { i, j }).Where(a => a.i != a.j && ((a.i.X == a.j.X && System.Math.Abs(a.i.Y - a.j.Y) == 1) || (a.i.Y == a.j.Y && System.Math.Abs(a.i.X - a.j.X) == 1))).Select(a => new { Tile1 = a.i, Tile2 = a.j });

        return pairs.Any(p => bridge.HaveWallBetween(p.Tile1, p.Tile2));
    }

    public override bool Exec(System.Collections.Generic.List<VirtualPlayer.PossibleMove> Moves, VirtualPlayer.VPlayerBridge bridge)
    {
        Moves.Where(m => CheckMove(bridge, m)).ToList().ForEach(m =>
        {
            m.iImportanceLevel += m_PreferencePoints;
        });

        return true;
    }
}
