using System.Collections.Generic;

/// <summary>
/// A straight run of three or more matching tiles, in board order.
/// </summary>
public class LineMatch<T>
{
    public LineMatch(List<GameTile<T>> tiles)
    {
        Tiles = tiles;
    }

    public List<GameTile<T>> Tiles { get; private set; }

    public bool IsHorizontal()
    {
        return Tiles[0].Y == Tiles[Tiles.Count - 1].Y;
    }

    public bool IsVertical()
    {
        return Tiles[0].X == Tiles[Tiles.Count - 1].X;
    }
}
