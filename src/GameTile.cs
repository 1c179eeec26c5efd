using System;

/// <summary>
/// A board cell that carries the game's own object for it (for the farm, the tile's Transform).
/// </summary>
public class GameTile<T> : IGameTile
{
    public GameTile(uint x, uint y)
    {
        X = x;
        Y = y;
    }

    public uint X { get; private set; }
    public uint Y { get; private set; }

    public T UserData;

    public bool IsSameTile(GameTile<T> other)
    {
        return other != null && other.X == X && other.Y == Y;
    }

    /// <summary>
    /// Manhattan distance in tiles; 0 for the same tile.
    /// </summary>
    public static int Distance(GameTile<T> a, GameTile<T> b)
    {
        return Math.Abs((int)a.X - (int)b.X) + Math.Abs((int)a.Y - (int)b.Y);
    }
}
