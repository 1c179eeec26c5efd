using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The walls of the board, kept per tile side: each tile owns the wall on its right and on its
/// bottom side. A destroyed wall counts as no wall.
/// </summary>
public class WallGrid
{
    private Wall[,] rightWalls = new Wall[0, 0];
    private Wall[,] bottomWalls = new Wall[0, 0];

    public void Reset(int width, int height)
    {
        rightWalls = new Wall[width, height];
        bottomWalls = new Wall[width, height];
    }

    public void SetWall(int x, int y, Wall.Dir side, Wall wall)
    {
        if (side == Wall.Dir.Right)
        {
            rightWalls[x, y] = wall;
        }
        else if (side == Wall.Dir.Bottom)
        {
            bottomWalls[x, y] = wall;
        }
    }

    /// <summary>The live wall on that side of tile (x, y), or null.</summary>
    public Wall GetWall(int x, int y, Wall.Dir side)
    {
        switch (side)
        {
            case Wall.Dir.Left:
                return get(rightWalls, x - 1, y);
            case Wall.Dir.Right:
                return get(rightWalls, x, y);
            case Wall.Dir.Top:
                return get(bottomWalls, x, y - 1);
            case Wall.Dir.Bottom:
                return get(bottomWalls, x, y);
        }

        return null;
    }

    /// <summary>
    /// The side of tile 1 that has a wall toward its orthogonal neighbour tile 2, else None.
    /// </summary>
    public Wall.Dir GetWallInBetween(int x1, int y1, int x2, int y2)
    {
        Wall.Dir side = Wall.Dir.None;
        if (y1 == y2 && x2 == x1 + 1) side = Wall.Dir.Right;
        else if (y1 == y2 && x2 == x1 - 1) side = Wall.Dir.Left;
        else if (x1 == x2 && y2 == y1 + 1) side = Wall.Dir.Bottom;
        else if (x1 == x2 && y2 == y1 - 1) side = Wall.Dir.Top;
        return side != Wall.Dir.None && GetWall(x1, y1, side) != null ? side : Wall.Dir.None;
    }

    /// <summary>The walls between consecutive tiles of a line.</summary>
    public IEnumerable<Transform> WallsInBetween(List<GameTile<Transform>> lineTiles)
    {
        for (int i = 1; i < lineTiles.Count; i++)
        {
            GameTile<Transform> a = lineTiles[i - 1];
            GameTile<Transform> b = lineTiles[i];
            Wall.Dir side = GetWallInBetween((int)a.X, (int)a.Y, (int)b.X, (int)b.Y);
            if (side != Wall.Dir.None)
            {
                yield return GetWall((int)a.X, (int)a.Y, side).transform;
            }
        }
    }

    public IEnumerable<Wall> AllWalls()
    {
        foreach (Wall wall in rightWalls)
        {
            if (wall != null) yield return wall;
        }

        foreach (Wall wall in bottomWalls)
        {
            if (wall != null) yield return wall;
        }
    }

    private static Wall get(Wall[,] walls, int x, int y)
    {
        if (x < 0 || y < 0 || x >= walls.GetLength(0) || y >= walls.GetLength(1))
        {
            return null;
        }

        Wall wall = walls[x, y];
        return wall != null ? wall : null;
    }
}
