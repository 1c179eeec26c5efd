/*
 * Adds one importance point to each cube move that touches at least one animal cube at or above
 * AnimalCube.AC_MAXLEVEL. CheckMove tests the move's tiles through CheckCube, and Exec gives the
 * bonus once per qualifying move, however many of its tiles qualify.
 */
using System.Collections.Generic;
using System.Linq;

public class FilterChainCombination : VirtualPlayer.MoveFilter
{
    public FilterChainCombination()
    {
        m_PreferencePoints = 1;
        m_sName = "Chain Combination Filter";
        m_Chance = 100f;
    }

    public override string Name { get { return m_sName; } set { m_sName = value; } }
    public override float Chance { get { return m_Chance; } set { m_Chance = value; } }

    private bool CheckCube(IGameTile t)
    {
        GameTile<UnityEngine.Transform> gt = t as GameTile<UnityEngine.Transform>;

        Cube cube = GameScene.GetCubeFromGameTile(gt);
        AnimalCube animal;
        animal = cube as AnimalCube;
        // Empty tiles and cubes that are not AnimalCube fail the cast and give false.
        if (animal != null && animal.Level >= AnimalCube.AC_MAXLEVEL)
        {
            return true;
        }

        return false;
    }
    private bool CheckMove(VirtualPlayer.PossibleMove Move)
    {
        VirtualPlayer.CubesMove move = Move as VirtualPlayer.CubesMove;
        if (move != null)
        {
            // Any stops at the first qualifying tile; a move with no tiles gives false.
            return move.Move.Tiles.Any(CheckCube);
        }
        return false;
    }
    public override bool Exec(List<VirtualPlayer.PossibleMove> Moves, VirtualPlayer.VPlayerBridge bridge)
    {
        Moves.Where(m => CheckMove(m)).ToList().ForEach(m =>{ m.iImportanceLevel += m_PreferencePoints; });
        return true;
    }
}
