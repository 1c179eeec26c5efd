/*
 * Adds one preference point to each cube move that reaches the deepest row found among all cube
 * moves, and ignores other move types. Exec always returns true.
 */
using System.Linq;

public class FilterDeepestCombination : VirtualPlayer.MoveFilter
{
    public FilterDeepestCombination()
    {
        m_PreferencePoints = 1;

        m_sName = "Deepest Combination Filter";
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

    public override bool Exec(System.Collections.Generic.List<VirtualPlayer.PossibleMove> Moves, VirtualPlayer.VPlayerBridge bridge)
    {
        var onlyCubes = Moves.Where(m => m is VirtualPlayer.CubesMove).ToList().ConvertAll(m => m as VirtualPlayer.CubesMove);

        // With no cube move, maxY is 0 and no move is scored.
        uint maxY = onlyCubes.Select(x => x.Move.Tiles.Max(y => y.Y)).DefaultIfEmpty().Max();

        // Because the test is >= maxY, moves tied at the deepest row each gain the point. For
        // example, two moves reaching Y 5 both gain 1, while a move reaching only Y 3 gains
        // nothing.
        onlyCubes.Where(m => m.Move.Tiles.Any(x => x.Y >= maxY)).ToList().ForEach(m =>
        {
            m.iImportanceLevel += m_PreferencePoints;
        });

        return true;
    }
}
