using pumpkin.display;
using UnityEngine;

/// <summary>
/// The animal's clip controller: the art of each animal level is a child clip named "Level1" to
/// "Level4", of which only the current one shows; a picked cube is tinted.
/// </summary>
public class CubeSwfController : SwfController
{
    private const int LEVEL_COUNT = 4;

    private static readonly Color HighlightColor = new Color(1f, 1f, 0.6f, 1f);

    /// <summary>Shows the art of the zero-based level (0 to 3).</summary>
    public void setCubeLevel(int level)
    {
        for (int i = 0; i < LEVEL_COUNT; i++)
        {
            DisplayObject art = movieClip.getChildByName("Level" + (i + 1));
            if (art != null)
            {
                art.visible = i == level;
            }
        }
    }

    public bool IsHighlighted
    {
        set
        {
            if (IsLoaded)
            {
                ColorTransform = value ? HighlightColor : Color.white;
            }
        }
    }
}
