using UnityEngine;

/// <summary>
/// Level node of the legacy map (AdvScene). It is named "Level&lt;id&gt;", shows up to three star
/// objects and reports a click: a press and a release both on its collider while it is enabled.
/// </summary>
public class M3LevelButton : MonoBehaviour
{
    public GameObject[] Stars;

    private BoxCollider collisionBox;
    private bool isEnabled;
    private bool isDown;

    public void Initialize()
    {
        collisionBox = GetComponentInChildren<BoxCollider>();
        isDown = false;
    }

    public void SetStar(int star)
    {
        for (int i = 0; i < Stars.Length; i++)
        {
            Stars[i].SetActive(i < star);
        }
    }

    public void SetEnable(bool enable)
    {
        isEnabled = enable;
        isDown = false;
    }

    /// <summary>
    /// Feeds one frame of input, worldPosition being the pointer in world units. Returns true on the
    /// release that completes a click on this button.
    /// </summary>
    public bool ProcessInput(bool pressed, bool hold, bool released, Vector2 worldPosition)
    {
        if (!isEnabled || collisionBox == null)
        {
            return false;
        }

        Bounds bounds = collisionBox.bounds;
        bool inside = worldPosition.x >= bounds.min.x && worldPosition.x <= bounds.max.x
            && worldPosition.y >= bounds.min.y && worldPosition.y <= bounds.max.y;

        if (pressed)
        {
            isDown = inside;
        }

        if (released)
        {
            bool clicked = isDown && inside;
            isDown = false;
            return clicked;
        }

        return false;
    }
}
