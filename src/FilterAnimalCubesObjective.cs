/*
 * Raises the importance of cube moves that involve an animal still needed by an open
 * collect-animal objective. Exec runs CheckMove over every candidate move and adds
 * m_PreferencePoints to each move that passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FilterAnimalCubesObjective : VirtualPlayer.MoveFilter
{
    public FilterAnimalCubesObjective()
    {
        m_PreferencePoints = 3;
        m_sName = "Animal Cubes Objective Filter";
        m_Chance = 100f;


    }

    public override string Name { get { return m_sName; } set { m_sName = value; } }
    public override float Chance { get { return m_Chance; } set { m_Chance = value; } }

    public bool CheckMove(VirtualPlayer.PossibleMove move, FarmGameScene scene)
    {
        VirtualPlayer.CubesMove move_cast = move as VirtualPlayer.CubesMove;
        if (move_cast != null)
        {
            // Only the first tile of the move is inspected, and the cube on it decides the whole
            // move.
            GameTile<Transform> gt = move_cast.Move.Tiles[0] as GameTile<Transform>;
            Cube cube = GameScene.GetCubeFromGameTile(gt);

            AnimalCube animal = cube as AnimalCube;

            // A match needs an objective that is not completed and whose Type equals the animal's
            // Type; a cube that is not an AnimalCube gives false.
            return animal != null && scene.farmLevelData.collectAnimalObjectives.Any(x => x.Completed == false && x.Type == animal.Type);
        }

        return false;
    }

    public override bool Exec(List<VirtualPlayer.PossibleMove> Moves, VirtualPlayer.VPlayerBridge bridge)
    {
        FarmGameScene FarmScene = bridge as FarmGameScene;
        // With m_PreferencePoints at 3, a matching move at importance 2 ends at 5.
        Moves.Where(m => CheckMove(m, FarmScene)).ToList().ForEach(m => { m.iImportanceLevel += m_PreferencePoints; });
        return true;
    }
}
