using UnityEngine;

/// <summary>
/// The board's clock: game time scaled by TimeScale, which the level sets to 0 while a popup is
/// open, freezing every cube, effect and timer that runs on it.
/// </summary>
public static class M3Time
{
    public static float TimeScale = 1f;

    public static float deltaTime
    {
        get { return Time.deltaTime * TimeScale; }
    }
}
