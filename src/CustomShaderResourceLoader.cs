/*
 * Supplies movie clip materials built from a custom shader, one per texture name, cached in the
 * shared TextureManager materials table and reused; with no shader set, the built-in loader's
 * material is returned.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.swf;

public class CustomShaderResourceLoader : BuiltinResourceLoader
{
	public Shader customShader {
		get;
		set;
	}

	public override Material getMaterial (MovieClipPlayer player, SwfAssetContext assetContext, DisplayObjectInfo dispInfo, BitmapAssetInfo bmpInfo)
	{
		if (customShader == null) {
			return base.getMaterial (player, assetContext, dispInfo, bmpInfo);
		}
		string textureName = assetContext.swfPrefix + bmpInfo.textureUri;
		if (TextureManager.instance.materials.ContainsKey (textureName)) {
			return TextureManager.instance.materials [textureName];
		}
		
		var tex = (Texture)Resources.Load (textureName);
		// A missing texture yields null and caches nothing, so a later call retries the load.
		if (tex == null) {
			Debug.Log ("Failed to load texture: " + textureName);
			return null;
		}

		var mat = new Material (customShader);
		mat.color = new Color (0, 0, 0, 1);
		mat.name = textureName;
		tex.name = textureName;
		mat.mainTexture = tex;
		TextureManager.instance.materials [textureName] = mat;

		return mat;
	}
}
