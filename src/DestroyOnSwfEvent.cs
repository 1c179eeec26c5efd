/*
 * Destroys its game object when the SwfController found under it raises the named event. The
 * listener is added at once if the movie is already loaded, otherwise when the ready callback
 * fires.
 */
using UnityEngine;
using pumpkin.events;

public class DestroyOnSwfEvent : SwfEventHandler
{
	public string DestroyOnEvent = "complete";
	
	protected override void Start ()
	{
		base.Start ();
		if (swfController.IsLoaded)
			swfController.AddListener(DestroyOnEvent);
		else
			swfController.OnMovieClipReadyCallback = delegate(SwfController x) {
				swfController.AddListener(DestroyOnEvent);
			};
	}

	protected override void HandleSwfEvent (string eventName)
	{
		if (eventName == DestroyOnEvent)
			GameObject.Destroy(this.gameObject);
	}
}
