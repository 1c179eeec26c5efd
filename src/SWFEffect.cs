using System;
using UnityEngine;

/// <summary>
/// A farm effect drawn by a SWF clip. Effects in the effect pool are played by the scene through
/// PlayEffect and hand themselves back when the clip reports "complete"; any other effect plays
/// on its own from Start and is destroyed when it completes. Every event it hears ("destroy",
/// "complete") goes to the callback set with SetCallback.
/// </summary>
public class SWFEffect : MonoBehaviour
{
	private static readonly string[] FORWARDED_EVENTS = { "destroy", "complete" };

	public bool AutoDespawn = true;
	public bool ShouldBeInEffectPool;
	public int poolSize;

	protected SwfController swfController;

	private Action<string, object> callback;
	private object callbackParam;
	private Action<SWFEffect> onCompleted;
	private bool played;
	private bool playing;
	private bool listening;

	public bool IsEffectInPool()
	{
		return ShouldBeInEffectPool;
	}

	public void SetCallback(Action<string, object> callback, object param)
	{
		this.callback = callback;
		this.callbackParam = param;
	}

	/// <summary>
	/// Plays the effect once the clip is ready; onCompleted hears when it has completed.
	/// </summary>
	public void PlayEffect(Action<SWFEffect> onCompleted)
	{
		played = true;
		playing = true;
		this.onCompleted = onCompleted;
		swfController = GetComponentInChildren<SwfController>();
		if (swfController.IsLoaded)
			playEffect();
		else
			swfController.OnMovieClipReadyCallback = delegate(SwfController x) {
				playEffect();
			};
	}

	void Start()
	{
		if (!played)
			PlayEffect(null);
	}

	/// <summary>
	/// Plays the clip from its first frame.
	/// </summary>
	protected virtual void playEffect()
	{
		swfController.SwfEventCallback = this.handleSwfEvent;
		if (!listening)
			foreach (string eventName in FORWARDED_EVENTS)
				swfController.AddListener(eventName);
		listening = true;
		swfController.gotoAndPlay(1);
	}

	/// <summary>
	/// Events heard after the effect completed (a listener added twice) are ignored.
	/// </summary>
	protected void handleSwfEvent(string eventName)
	{
		if (!playing)
			return;
		if (callback != null)
			callback(eventName, callbackParam);
		if (eventName != "complete")
			return;
		callback = null;
		playing = false;
		if (onCompleted == null){
			Destroy(gameObject);
			return;
		}
		Action<SWFEffect> completed = onCompleted;
		onCompleted = null;
		completed(this);
		gameObject.SetActive(false);
	}
}
