/*
 * Starts a randomly chosen label from FrameLabels and listens for "complete". The int Random.Range
 * excludes its upper bound, so at least one label is needed.
 */
using System;
using UnityEngine;
using pumpkin.events;

public class SwfRandomStartFrame : SWFEffect
{
    public SwfRandomStartFrame()
    {
    }

    public string[] FrameLabels;

	protected override void playEffect(){
		swfController.SwfEventCallback = this.handleSwfEvent;
		swfController.AddListener("complete");
		swfController.gotoAndPlay(FrameLabels[UnityEngine.Random.Range(0, FrameLabels.Length)]);
	}
}
