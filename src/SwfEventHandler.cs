/*
 * Base for components that react to SwfController events. Start finds the controller in the
 * children, routes its event callback to HandleSwfEvent, and plays StartFrameLabel if one is set.
 */
using System;
using UnityEngine;
using pumpkin.swf;
using pumpkin.display;
using pumpkin.events;

public abstract class SwfEventHandler: MonoBehaviour
{
	protected SwfController swfController;
	virtual protected void Start(){
		swfController = this.GetComponentInChildren<SwfController>();
		swfController.SwfEventCallback = this.HandleSwfEvent;
		if (!String.IsNullOrEmpty(StartFrameLabel))
			swfController.gotoAndPlay(StartFrameLabel);
	}
	
	protected abstract void HandleSwfEvent(string eventName);
	public string StartFrameLabel;
}
