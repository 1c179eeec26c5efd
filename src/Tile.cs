using UnityEngine;

/// <summary>
/// One board cell. Layer 1 holds the cell's occupant (an animal, a wolf, a wheat, corn or rock
/// blocker); layer 0 holds what covers or binds it (a cage, mud, hay). A cell that is not normal
/// is a hole in the board: it never holds a cube.
/// </summary>
public class Tile : MonoBehaviour
{
    public bool IsNormal = true;

    private Transform[] objects = new Transform[2];

    public Transform GetObject(int layer)
    {
        return objects[layer];
    }

    public void SetObject(Transform obj, int layer)
    {
        objects[layer] = obj;
    }
}
