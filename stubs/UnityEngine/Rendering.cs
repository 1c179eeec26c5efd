// Stand-in for Unity's rendering, audio and immediate-mode GUI types. Nothing is drawn or played:
// these keep the state the scripts set and read back (texts, colours, materials, volumes).
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Texture2D writes a real PNG of blank pixels and reads back only the width and height from a
    /// PNG's header. GUI reads and clears the one-shot values the host sets, so each press or typed
    /// text is used once.
    /// </summary>
    public enum FilterMode { Point }
    public enum TextureWrapMode { Repeat }
    public enum TextureFormat { RGBA32 = 4 }
    public enum TextAnchor { UpperLeft }
    public enum EventType { Repaint = 7 }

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

        /// <summary>A PNG of the texture's size; its pixels are blank, as nothing is drawn here.</summary>
        public byte[] EncodeToPNG()
        {
            var png = new System.IO.MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new System.IO.MemoryStream();
            header.Write(BigEndian(width), 0, 4);
            header.Write(BigEndian(height), 0, 4);
            header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", header.ToArray());
            var pixels = new System.IO.MemoryStream();
            using (var zlib = new System.IO.Compression.ZLibStream(pixels, System.IO.Compression.CompressionLevel.Fastest, true))
                for (int row = 0; row < height; row++) zlib.Write(new byte[1 + 4 * width], 0, 1 + 4 * width);
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>Takes the size of a PNG; false for data that is not one.</summary>
        public bool LoadImage(byte[] data)
        {
            // JPEG data gives false here, though Unity's LoadImage accepts it, and no pixels are
            // read.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }

        static byte[] BigEndian(int value) { return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }; }

        static void Chunk(System.IO.Stream png, string type, byte[] data)
        {
            byte[] typeAndData = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            png.Write(BigEndian(data.Length), 0, 4);
            png.Write(typeAndData, 0, typeAndData.Length);
            png.Write(BigEndian((int)Crc32(typeAndData)), 0, 4);
        }

        static uint Crc32(byte[] bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }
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
        /// <summary>
        /// Always empty, whereas Unity returns the submesh's indices.
        /// </summary>
        public int[] GetIndices(int submesh) { return new int[0]; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material { get; set; }
        /// <summary>
        /// Zero-sized at the position, while Unity's bounds enclose the rendered mesh.
        /// </summary>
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
        /// <summary>
        /// isPlaying turns true whenever a clip is set and never turns false again, while in Unity
        /// it goes false when a clip that does not loop ends.
        /// </summary>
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

    /// <summary>
    /// Immediate-mode GUI with nothing to draw. A button answers true once, when its label is the one
    /// the host presses (HeadlessPlayer.GuiPress); the drawn labels are noted. A text field keeps its
    /// text, unless the host typed one (HeadlessPlayer.GuiTyped), which the next field drawn takes.
    /// </summary>
    public static class GUI
    {
        public static Matrix4x4 matrix { get; set; }

        public static bool Button(Rect position, string text)
        {
            HeadlessPlayer.GuiButtons.Add(text);
            if (text != HeadlessPlayer.GuiPress) return false;
            HeadlessPlayer.GuiPress = null;
            return true;
        }

        public static void Label(Rect position, GUIContent content, GUIStyle style) { }
        public static string TextField(Rect position, string text) { return TextField(position, text, int.MaxValue); }

        public static string TextField(Rect position, string text, int maxLength)
        {
            string typed = HeadlessPlayer.GuiTyped;
            if (typed == null) return text;
            HeadlessPlayer.GuiTyped = null;
            return typed.Length > maxLength ? typed.Substring(0, maxLength) : typed;
        }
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
