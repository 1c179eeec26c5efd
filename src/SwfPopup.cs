using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every popup. PopupManager spawns it with a parameter, stacks it and listens for its
/// dismissal; the popup closes itself by playing its transition out, and when the clip has stopped
/// it hands its returnData to the dismiss listeners, the manager's first, then the caller's.
/// </summary>
public class SwfPopup : SwfScreen
{
	private const string TRANSITION_IN = "transitionIn";

	/// <summary>
	/// Dismissed popups of a pooled class are kept inactive and spawned again instead of a new copy.
	/// </summary>
	public bool ShouldBePooled;

	protected object param;
	/// <summary>
	/// What the popup reports to the caller's callback; a fresh dictionary on every Init.
	/// </summary>
	protected Dictionary<string, string> returnData;

	private List<Action<SwfPopup, Dictionary<string, string>>> dismissListeners = new List<Action<SwfPopup, Dictionary<string, string>>>();
	private bool closing;
	private bool ended;
	private bool inputBlocked;

	/// <summary>
	/// Called by PopupManager on every spawn, before the popup is stacked. A reused popup that has
	/// already started shows itself again and runs InitPopup at once; a new one does so in Start.
	/// </summary>
	public void Init(object parameter){
		param = parameter;
		returnData = new Dictionary<string, string>();
		dismissListeners.Clear();
		closing = false;
		ended = false;
		if (IsLoaded){
			gotoAndStop(1);
			playTransition(TRANSITION_IN);
			InitPopup();
		}
	}

	protected override void Start(){
		base.Start();
		enableInput(!inputBlocked);
		playTransition(TRANSITION_IN);
		InitPopup();
	}

	/// <summary>
	/// Fills the popup from param; runs once the SWF is processed.
	/// </summary>
	protected virtual void InitPopup(){
	}

	/// <summary>
	/// Finishes a close once the transition has played out.
	/// </summary>
	protected virtual void Update(){
		if (closing && !ended && !IsPlaying()){
			ended = true;
			var listeners = dismissListeners.ToArray();
			dismissListeners.Clear();
			foreach (var listener in listeners)
				listener(this, returnData);
		}
	}

	/// <summary>
	/// Plays the transition (when the clip has that label) without input, then dismisses the popup.
	/// Only the first call counts; extra entries are added to returnData.
	/// </summary>
	protected void closeSelf(string transitionLabel = "transitionOut", Dictionary<string, string> extra = null){
		if (closing)
			return;
		closing = true;
		if (extra != null)
			foreach (var item in extra)
				returnData[item.Key] = item.Value;
		enableInput(false);
		playTransition(transitionLabel);
	}

	/// <summary>
	/// The listener hears the dismissal once, with this popup and its returnData. Null is ignored.
	/// </summary>
	public void ListenForDismiss(Action<SwfPopup, Dictionary<string, string>> callback){
		if (callback != null)
			dismissListeners.Add(callback);
	}

	/// <summary>
	/// The back key reached this popup as the top one. Popups that close on it override this.
	/// </summary>
	public virtual void OnAndroidBack(){
	}

	public virtual void DidBecomeActive(){
	}

	public virtual void DidBecomeDeactive(){
	}

	public virtual void DidMoveToForeground(){
	}

	public virtual void DidMoveToBackground(){
	}

	public void BlockInput(bool block){
		inputBlocked = block;
		enableInput(!block);
	}

	/// <summary>
	/// True once the popup has been dismissed.
	/// </summary>
	public bool IsEnd(){
		return ended;
	}

	/// <summary>
	/// Removes the popup at once, without its transition or dismiss listeners.
	/// </summary>
	public void Kill(){
		dismissListeners.Clear();
		ended = true;
		Destroy(gameObject);
	}
}
