using System.Collections;
using UnityEngine;

/// <summary>
/// The wolf, a moving obstacle (layer 1): after each move it eats a neighbouring animal and takes
/// its place. It never matches and is broken like the other blockers.
/// </summary>
public class WolfCube : FarmBlocker
{
    public delegate void SwallowVictimDelegate(GameTile<Transform> wolfTile, GameTile<Transform> victimTile);

    public delegate void KillVictimDelegate(GameTile<Transform> wolfTile, GameTile<Transform> victimTile);

    public bool CanCrossWalls;

    /// <summary>Seconds from the start of the bite to the swallow, and from the swallow to the kill.</summary>
    private const float EAT_STEP_TIME = 0.3f;

    /// <summary>
    /// Plays the bite toward the victim: swallow is called when the victim disappears into the
    /// wolf, kill when the bite is over.
    /// </summary>
    public void EatAnimal(GameTile<Transform> wolfTile, GameTile<Transform> victimTile, SwallowVictimDelegate swallow, KillVictimDelegate kill)
    {
        if (swfController != null && swfController.IsLoaded && swfController.hasFrameWithLabel("Eat"))
        {
            swfController.gotoAndPlay("Eat");
        }

        StartCoroutine(eat(wolfTile, victimTile, swallow, kill));
    }

    private IEnumerator eat(GameTile<Transform> wolfTile, GameTile<Transform> victimTile, SwallowVictimDelegate swallow, KillVictimDelegate kill)
    {
        yield return wait(EAT_STEP_TIME);
        swallow(wolfTile, victimTile);
        yield return wait(EAT_STEP_TIME);
        kill(wolfTile, victimTile);
    }

    private static IEnumerator wait(float seconds)
    {
        while (seconds > 0f)
        {
            seconds -= M3Time.deltaTime;
            yield return null;
        }
    }
}
