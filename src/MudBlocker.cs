/// <summary>
/// Mud on a tile (layer 0): the animal under it still matches, and the match washes the mud off
/// instead of removing the animal. Grass under mud is not collected by a combine.
/// </summary>
public class MudBlocker : FarmBlocker
{
}
