// Stand-in for the two Sprite classes src names: Unity's sprite (Sprite.Create, SpriteRenderer.sprite)
// and uniSWF's (new Sprite(), graphics). One global Sprite serves both: a global type wins over the
// ones brought in by `using UnityEngine;` and `using pumpkin.display;`, so files that import both
// still compile. It is a uniSWF sprite; a renderer's sprite has nothing to draw here.
using UnityEngine;

public class Sprite : pumpkin.display.Sprite
{
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return new Sprite(); }
}

namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }
}
