/*
 * Installs a loader carrying this shader as the player's root loader only while base Awake runs,
 * then restores the previous loader.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.events;

public class CustomShaderMovieClipBehaviour : MovieClipBehaviour
{
	public Shader shader;

	public override void Awake ()
	{
		var loader = new CustomShaderResourceLoader ();
		loader.customShader = this.shader;
		var oldLoader = MovieClipPlayer.rootResourceLoader;
		MovieClipPlayer.rootResourceLoader = loader;
		base.Awake ();
		MovieClipPlayer.rootResourceLoader = oldLoader;
	}
}
