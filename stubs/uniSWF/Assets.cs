// Stand-in for uniSWF's asset records (pumpkin.swf): what a loaded SWF file holds (its context and
// exported symbols), the resource loader that makes materials for its bitmaps, and the texture
// manager that caches them.
using System.Collections.Generic;
using pumpkin.display;
using UnityEngine;

namespace pumpkin.swf
{
    public class AssetBaseInfo
    {
        public SwfAssetContext assetContext;
        public int cid;
        public string className;
        public int type;
    }

    public class MovieClipAssetInfo : AssetBaseInfo
    {
        /// <summary>One entry per frame of the timeline.</summary>
        public List<object> frames = new List<object>();
        /// <summary>Frame label to its first frame.</summary>
        public Dictionary<string, int> labels = new Dictionary<string, int>();
        public bool shared;

        /// <summary>The frames of one label, what it dispatches on its last frame, and the label it plays on to.</summary>
        internal sealed class Segment
        {
            /// <summary>The timeline of a clip without labels: one frame.</summary>
            internal static readonly Segment Single = new Segment { start = 1, end = 1 };

            internal string name;
            internal int start;
            internal int end;
            internal string[] events = new string[0];
            internal string then;
        }

        internal readonly List<Segment> segments = new List<Segment>();
    }

    public class BitmapAssetInfo : AssetBaseInfo
    {
        public string textureUri;
    }

    public class BitmapFontAssetInfo : AssetBaseInfo
    {
        public List<object> characters = new List<object>();
        public bool shared;
    }

    public class DisplayObjectInfo { }

    /// <summary>A loaded SWF file.</summary>
    public class SwfAssetContext
    {
        public object assetBundle;
        /// <summary>The exported symbols by character id.</summary>
        public Dictionary<int, AssetBaseInfo> exports = new Dictionary<int, AssetBaseInfo>();
        public object resourceLoader;
        public string sharedAssets;
        public string[] stringTable = new string[0];
        /// <summary>Put before the names of the file's textures.</summary>
        public string swfPrefix;
        public object textureManager;
        public float version;
    }

    /// <summary>Makes the material of a bitmap: the texture resource named by the file's prefix and
    /// the bitmap's uri, with uniSWF's bitmap shader; one material per texture.</summary>
    public class BuiltinResourceLoader
    {
        public virtual Material getMaterial(MovieClipPlayer player, SwfAssetContext assetContext, DisplayObjectInfo dispInfo, BitmapAssetInfo bmpInfo)
        {
            string textureName = assetContext.swfPrefix + bmpInfo.textureUri;
            Material mat;
            if (!TextureManager.instance.materials.TryGetValue(textureName, out mat))
                TextureManager.instance.materials[textureName] = mat = new Material(TextureManager.baseBitmapShader)
                {
                    name = textureName,
                    mainTexture = Resources.Load(textureName) as Texture
                };
            return mat;
        }
    }

    public class TextureManager
    {
        public static TextureManager instance = new TextureManager();
        public static bool allowEditorUnload;
        public static string baseBitmapShaderName = "pumpkin/BitmapShader";
        public static string baseColorShaderName = "pumpkin/ColorShader";
        public static string baseBitmapAdditiveMaterial = "pumpkin/BitmapAdditive";
        public static string baseBitmapMaskMaterial = "pumpkin/BitmapMask";
        public static Shader baseBitmapShader = Shader.Find(baseBitmapShaderName);
        public static Shader baseColorShader = Shader.Find(baseColorShaderName);
        public static Shader baseBitmapAddShader = Shader.Find(baseBitmapAdditiveMaterial);
        public static Shader baseBitmapMaskShader = Shader.Find(baseBitmapMaskMaterial);
        /// <summary>Headless: no graphics device.</summary>
        public static bool isOpenGL, isD3D10, isD3D;

        public Dictionary<string, Material> materials = new Dictionary<string, Material>();
        public Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
    }
}
