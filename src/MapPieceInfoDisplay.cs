using UnityEngine;

/// <summary>
/// Editor read-out on a map piece: FarmCubesMapScene.RefreshMapNodes writes the piece's depth on
/// the path and its offset here, so they can be watched in the inspector.
/// </summary>
public class MapPieceInfoDisplay : MonoBehaviour
{
    public float DistanceUpdate;
    public float PieceOffset;
}
