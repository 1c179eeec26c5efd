// Stand-in for Unity's rendering, audio and immediate-mode GUI types. Nothing is drawn or played:
// these keep the state the scripts set and read back (texts, colours, materials, volumes).
namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum EventType { MouseDown = 0, MouseUp = 1, Layout = 8, Repaint = 7 }

    public class Shader : Object
    {
        /// <summary>Any name gives a shader of that name.</summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }
        public float mipMapBias { get; set; }
        public Vector2 texelSize { get { return new Vector2(width == 0 ? 0 : 1f / width, height == 0 ? 0 : 1f / height); } }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public TextureFormat format { get { return TextureFormat.RGBA32; } }
        public int mipmapCount { get { return 1; } }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }
        public Color color { get; set; }
        public Texture mainTexture { get; set; }
        public bool HasProperty(string propertyName) { return propertyName == "_MainTex" || propertyName == "_Color"; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Color[] colors { get; set; } = new Color[0];
        public int subMeshCount { get { return 1; } }
        public int[] GetIndices(int submesh) { return new int[0]; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material { get; set; }
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class MeshRenderer : Renderer { }

    public class Font : Object { }

    public class TextMesh : Component
    {
        public string text;
        public Color color = Color.white;
        public int fontSize;
        public float characterSize = 1f;
        public Font font;
    }

    public class GUIText : Behaviour
    {
        public string text;
    }

    public class ParticleSystem : Component
    {
        public float emissionRate = 10f;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;

        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = clip != null; }
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyle
    {
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
    }

    /// <summary>Immediate-mode GUI with nothing to draw: no button is ever pressed, fields keep their text.</summary>
    public static class GUI
    {
        public static Matrix4x4 matrix { get; set; }

        public static bool Button(Rect position, string text) { return false; }
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { }
        public static string TextField(Rect position, string text) { return text; }
        public static string TextField(Rect position, string text, int maxLength) { return text; }
    }

    public class Event
    {
        public static Event current { get { return new Event(); } }
        public EventType type { get { return EventType.Repaint; } }
    }

    public static class Gizmos
    {
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class Graphics
    {
        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Color color) { }
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get { return 0; } }
        public static float lodBias { get { return 1f; } }
        public static int masterTextureLimit { get { return 0; } }
        public static int GetQualityLevel() { return 0; }
    }
}
