using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The line matches of one kind that share tiles: a line, an L, a T or a cross.
/// </summary>
public class Combination<T>
{
    public Combination()
    {
        Matches = new List<LineMatch<T>>();
    }

    public List<LineMatch<T>> Matches { get; private set; }

    /// <summary>The number of distinct tiles.</summary>
    public int Count
    {
        get { return AllTiles().Count(); }
    }

    /// <summary>True when a horizontal and a vertical line cross.</summary>
    public bool IsLorT
    {
        get { return findIntersectionTile() != null; }
    }

    public IEnumerable<GameTile<T>> AllTiles()
    {
        return Matches.SelectMany(m => m.Tiles).Distinct();
    }

    /// <summary>The tile a horizontal and a vertical line share, or null.</summary>
    public GameTile<T> findIntersectionTile()
    {
        foreach (LineMatch<T> horizontal in Matches.Where(m => m.IsHorizontal()))
        {
            foreach (LineMatch<T> vertical in Matches.Where(m => m.IsVertical()))
            {
                GameTile<T> shared = horizontal.Tiles.FirstOrDefault(t => vertical.Tiles.Contains(t));
                if (shared != null)
                {
                    return shared;
                }
            }
        }

        return null;
    }
}
