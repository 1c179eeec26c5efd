using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The board mask of a tutorial step: the tiles the player may touch (tile coordinates, y growing
/// downward) and whether the step is ready to take input.
/// </summary>
public class TutorialMask : MonoBehaviour
{
    public List<Coord> validCoords = new List<Coord>();
    public bool readyForInput;

    /// <summary>
    /// Direction from one tile to a neighbour, as the hand animator's "Direction" value: 0 up,
    /// 1 right, 2 down, 3 left.
    /// </summary>
    public int DetermineDirection(Vector2 fromTile, Vector2 toTile)
    {
        float dx = toTile.x - fromTile.x;
        float dy = toTile.y - fromTile.y;
        if (Mathf.Abs(dx) > Mathf.Abs(dy))
        {
            return dx > 0 ? 1 : 3;
        }
        return dy > 0 ? 2 : 0;
    }
}
