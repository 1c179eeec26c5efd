using UnityEngine;

/// <summary>
/// A wall on one side of a tile: it stops swaps (and wolves) across it, and breaks when a match
/// or a line bomb crosses it. A broken wall destroys itself, which takes it off the wall grid.
/// </summary>
public class Wall : MonoBehaviour
{
    /// <summary>The side of a tile; Top faces row y - 1.</summary>
    public enum Dir
    {
        None,
        Left,
        Right,
        Top,
        Bottom
    }

    private const float BREAK_TIME = 0.3f;

    private float breakTimeLeft;

    public bool IsBreaking { get; private set; }

    public void Break()
    {
        IsBreaking = true;
        breakTimeLeft = BREAK_TIME;
    }

    private void Update()
    {
        if (!IsBreaking)
        {
            return;
        }

        breakTimeLeft -= M3Time.deltaTime;
        if (breakTimeLeft <= 0f)
        {
            Destroy(gameObject);
        }
    }
}
