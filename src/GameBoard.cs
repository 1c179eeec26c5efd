using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A rectangular board of Width columns and Height rows; x is the column, y the row (0 at the top).
/// </summary>
public class GameBoard<T> : IGameBoard
{
    private readonly GameTile<T>[,] tiles;

    public GameBoard(int width, int height)
    {
        Width = width;
        Height = height;
        tiles = new GameTile<T>[width, height];
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                tiles[x, y] = new GameTile<T>((uint)x, (uint)y);
            }
        }
    }

    public int Width { get; private set; }
    public int Height { get; private set; }

    public GameTile<T> this[int x, int y]
    {
        get { return tiles[x, y]; }
    }

    public bool IsPositionValid(int x, int y)
    {
        return x >= 0 && x < Width && y >= 0 && y < Height;
    }

    public IEnumerable<GameTile<T>> AllTilesByRow()
    {
        for (int y = 0; y < Height; y++)
        {
            for (int x = 0; x < Width; x++)
            {
                yield return tiles[x, y];
            }
        }
    }

    public IEnumerable<GameTile<T>> AllTilesByColumn()
    {
        for (int x = 0; x < Width; x++)
        {
            for (int y = 0; y < Height; y++)
            {
                yield return tiles[x, y];
            }
        }
    }

    /// <summary>
    /// Every tile, nearest to (x, y) first by Manhattan distance (diamond rings).
    /// </summary>
    public IEnumerable<GameTile<T>> AllTilesByFormationA(int x, int y)
    {
        return AllTilesByRow().OrderBy(t => Math.Abs((int)t.X - x) + Math.Abs((int)t.Y - y));
    }

    /// <summary>
    /// Every tile, nearest to (x, y) first by the larger axis distance (square rings).
    /// </summary>
    public IEnumerable<GameTile<T>> AllTilesByFormationB(int x, int y)
    {
        return AllTilesByRow().OrderBy(t => Math.Max(Math.Abs((int)t.X - x), Math.Abs((int)t.Y - y)));
    }

    /// <summary>
    /// The orthogonal neighbours inside the board: above, left, right, below.
    /// </summary>
    public override IEnumerable<IGameTile> AdjacentTiles(int x, int y)
    {
        if (IsPositionValid(x, y - 1)) yield return tiles[x, y - 1];
        if (IsPositionValid(x - 1, y)) yield return tiles[x - 1, y];
        if (IsPositionValid(x + 1, y)) yield return tiles[x + 1, y];
        if (IsPositionValid(x, y + 1)) yield return tiles[x, y + 1];
    }

    public IEnumerable<GameTile<T>> TilesInRow(int y)
    {
        for (int x = 0; x < Width; x++)
        {
            yield return tiles[x, y];
        }
    }

    public IEnumerable<GameTile<T>> TilesInColumn(int x)
    {
        for (int y = 0; y < Height; y++)
        {
            yield return tiles[x, y];
        }
    }

    /// <summary>The tiles left of (x, y), nearest first.</summary>
    public IEnumerable TilesToLeft(int x, int y)
    {
        for (int i = x - 1; i >= 0; i--)
        {
            yield return tiles[i, y];
        }
    }

    /// <summary>The tiles right of (x, y), nearest first.</summary>
    public IEnumerable TilesToRight(int x, int y)
    {
        for (int i = x + 1; i < Width; i++)
        {
            yield return tiles[i, y];
        }
    }

    /// <summary>The tiles above (x, y), nearest first.</summary>
    public IEnumerable TilesAbove(int x, int y)
    {
        for (int i = y - 1; i >= 0; i--)
        {
            yield return tiles[x, i];
        }
    }

    /// <summary>The tiles below (x, y), nearest first.</summary>
    public IEnumerable TilesBelow(int x, int y)
    {
        for (int i = y + 1; i < Height; i++)
        {
            yield return tiles[x, i];
        }
    }
}
