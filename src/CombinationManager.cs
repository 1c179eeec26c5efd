using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Finds the combinations on a settled board: runs of three or more tiles with the same key in a
/// row or a column, with runs that share a tile merged into one combination.
/// </summary>
public class CombinationManager
{
    public CombinationManager()
    {
        Combinations = new List<Combination<Transform>>();
    }

    public List<Combination<Transform>> Combinations { get; private set; }

    public void Clear()
    {
        Combinations.Clear();
    }

    /// <summary>
    /// Replaces Combinations with those found; a key below zero never matches. True if any.
    /// </summary>
    public bool FindCombinations(GameBoard<Transform> board, Func<GameTile<Transform>, int> matchKey)
    {
        Clear();
        int[,] keys = new int[board.Width, board.Height];
        foreach (GameTile<Transform> tile in board.AllTilesByRow())
        {
            keys[tile.X, tile.Y] = matchKey(tile);
        }

        List<LineMatch<Transform>> lines = new List<LineMatch<Transform>>();
        for (int y = 0; y < board.Height; y++)
        {
            findRuns(lines, board.Width, i => keys[i, y], i => board[i, y]);
        }

        for (int x = 0; x < board.Width; x++)
        {
            findRuns(lines, board.Height, i => keys[x, i], i => board[x, i]);
        }

        foreach (LineMatch<Transform> line in lines)
        {
            List<Combination<Transform>> touching = Combinations.Where(c => c.AllTiles().Intersect(line.Tiles).Any()).ToList();
            Combination<Transform> combination = new Combination<Transform>();
            foreach (Combination<Transform> other in touching)
            {
                combination.Matches.AddRange(other.Matches);
                Combinations.Remove(other);
            }

            combination.Matches.Add(line);
            Combinations.Add(combination);
        }

        return Combinations.Count > 0;
    }

    private static void findRuns(List<LineMatch<Transform>> lines, int length, Func<int, int> keyAt, Func<int, GameTile<Transform>> tileAt)
    {
        int start = 0;
        for (int i = 1; i <= length; i++)
        {
            if (i < length && keyAt(i) == keyAt(start))
            {
                continue;
            }

            if (keyAt(start) >= 0 && i - start >= 3)
            {
                List<GameTile<Transform>> run = new List<GameTile<Transform>>();
                for (int j = start; j < i; j++)
                {
                    run.Add(tileAt(j));
                }

                lines.Add(new LineMatch<Transform>(run));
            }

            start = i;
        }
    }
}
