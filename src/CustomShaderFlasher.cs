/*
 * Flashes the clip white on its flashWhite event by setting a white colour transform, then
 * restores black (0,0,0,1) two ENTER_FRAME events later, using flashed as a 0-1-2 counter.
 */
using UnityEngine;
using pumpkin.events;

public class CustomShaderFlasher : MonoBehaviour
{
	int flashed = 0;

	private CustomShaderMovieClipBehaviour getCustomShaderMovieClipBehaviour ()
	{
		return GetComponent <CustomShaderMovieClipBehaviour> ();
	}

	private Material getMaterial ()
	{
		return gameObject.renderer.material;
	}

	// Use this for initialization
	void Start ()
	{
		var movieClip = getCustomShaderMovieClipBehaviour ().movieClip;
		movieClip.addEventListener (CEvent.ENTER_FRAME, everyFrame);
		movieClip.addEventListener ("flashWhite", handleFlashWhite);
	}

	void everyFrame (CEvent e)
	{
		// At 0 the flasher is idle; the first frame after a flash moves 1 to 2, and the second
		// resets the colour and the counter.
		if (flashed == 1) {
			flashed ++;
		} else if (flashed == 2) {
			CustomShaderMovieClipBehaviour cmcb = getCustomShaderMovieClipBehaviour ();
			flashed = 0;
			cmcb.movieClip.colorTransform = new Color (0, 0, 0, 1);
		}
	}

	void handleFlashWhite (CEvent e)
	{
		CustomShaderMovieClipBehaviour cmcb = getCustomShaderMovieClipBehaviour ();
		flashed = 1;
		cmcb.movieClip.colorTransform = new Color (1, 1, 1, 1);
	}
}
