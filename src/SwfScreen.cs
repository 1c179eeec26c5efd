/*
 * Indexes a UI SWF's buttons, scroll areas and text fields by dotted name paths and turns button
 * clicks into handleClick calls. Start ensures the behaviour has an input camera, falling back to
 * the object tagged UICamera. It then walks the tree when doProcessSWF is set and finally sets
 * IsLoaded. Subclasses override handleClick and use the path lookups and timeline helpers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.swf;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.events;
using pumpkin.text;

public class SwfScreen : MonoBehaviour
{
	private static String TEXT_FIELD_CLASS_PREFIX = "txt";
	private InteractiveMovieClipBehaviour mcBhv;
	private Dictionary<string, SWFScrollArea> scrollAreas;
	private Dictionary<string, SWFButton> buttons;
	private Dictionary<string, TextField> textFields;
	public bool doProcessSWF = true;
	
	public bool IsLoaded{
		private set;
		get;
	}	

	virtual protected void Start ()
	{
		mcBhv = this.GetComponent<InteractiveUIMovieClipBehaviour>();
		
		// The tag lookup runs only when no camera is assigned; if nothing is tagged, the camera
		// stays null.
		if (mcBhv.mouseInputCamera == null){
			GameObject uiCameraObj = GameObject.FindGameObjectWithTag("UICamera");
			if (uiCameraObj != null)
				mcBhv.mouseInputCamera = uiCameraObj.GetComponent<Camera>();
		}
		
		if (doProcessSWF)
		this.processSwf();
					
		IsLoaded = true;
	}
	
	virtual protected void processSwf(){
		scrollAreas = new Dictionary<string, SWFScrollArea>();
		buttons = new Dictionary<string, SWFButton>();
		textFields = new Dictionary<string, TextField>();
		processSwf(this.mcBhv.movieClip);
		
		// Buttons are subscribed after the walk has finished, so every button found gets the click
		// handler once.
		foreach(SWFButton button in buttons.Values){
			button.addEventListener(MouseEvent.CLICK, handleMouseClickInternal);
		}
	}
	
	public void registerButtonManually(string buttonPath){
		SWFButton button =  this.mcBhv.movieClip.getChildByName<SWFButton>(buttonPath);
		button.addEventListener(MouseEvent.CLICK, handleMouseClickInternal);
	}
	
	public void registerButtonManually(SWFButton button){
		button.addEventListener(MouseEvent.CLICK, handleMouseClickInternal);
	}
	
	public void unregisterButtonManually(SWFButton button){
		button.removeEventListener(MouseEvent.CLICK, handleMouseClickInternal);
	}

	private void handleMouseClickInternal(CEvent e){
		// Handlers receive the button's own name, not its dotted path.
		this.handleClickInternal((e.currentTarget as SWFButton).name);		
	}
	
	virtual protected void handleClickInternal(string buttonName){
		this.handleClick(buttonName);
	}
	
	virtual protected void handleClick(string buttonName){
	}
	
	virtual protected void processSwf(pumpkin.display.MovieClip movieClip, string path = ""){
		string clipName = movieClip.name;
		// A clip whose name starts with "instance" is skipped together with its whole subtree.
		if (!String.IsNullOrEmpty(clipName) && clipName.StartsWith("instance"))
			return;
		// Paths are dotted from the root, e.g. root "menu" with child "buttonPlay" gives
		// "menu.buttonPlay". An unnamed root leaves children keyed by their bare names.
		path = (String.IsNullOrEmpty(path)) ? clipName : (path + "." + clipName);
		int numOfChildren = movieClip.numChildren;

		for(int i = 0; i < numOfChildren; i++){
			DisplayObject childObj = movieClip.getChildAt(i);
			string childPath = String.IsNullOrEmpty(path) ? childObj.name : path + "." + childObj.name;
			if (childObj is pumpkin.display.MovieClip){
				// Matching is by name prefix only. The cast throws if such a clip is not of that
				// type, and Add throws on a repeated path.
				if (childObj.name.StartsWith("button"))
					buttons.Add(childPath, (SWFButton) childObj);
				if (childObj.name.StartsWith(SWFScrollArea.CLASS_PREFIX))
					scrollAreas.Add(childPath, (SWFScrollArea) childObj);
				processSwf(childObj as pumpkin.display.MovieClip, path);
			}else if (childObj is pumpkin.text.TextField && childObj.name.Contains(TEXT_FIELD_CLASS_PREFIX))
				textFields.Add(childPath, (pumpkin.text.TextField) childObj);
		}
	}

	protected void enableInput(bool value){
		if (this.mcBhv != null)
			this.mcBhv.enableTouch = value;
	}

	protected bool IsPlaying(){
		return this.mcBhv.movieClip.isPlaying;
	}

	protected SWFScrollArea GetScrollArea(string scrollAreaPath){
		return this.scrollAreas[scrollAreaPath];
	}
	
	protected SWFButton GetButton(string buttonPath){
		return this.buttons[buttonPath];
	}
	
	protected TextField GetTextField(string textFieldPath){
		return this.textFields[textFieldPath];
	}

	protected MovieClip GetMovieClip(string movieClipPath){
		return this.mcBhv.movieClip.getChildByName(movieClipPath) as MovieClip;
	}
	
	protected void gotoAndPlay(string frameLabel){
		mcBhv.movieClip.gotoAndPlay(frameLabel);
	}
	
	protected void gotoAndPlay(int frameNumber){
		mcBhv.movieClip.gotoAndPlay(frameNumber);
	}
	
	protected void gotoAndStop(string frameLabel){
		mcBhv.movieClip.gotoAndStop(frameLabel);
	}
	
	protected void gotoAndStop(int frameNumber){
		mcBhv.movieClip.gotoAndStop(frameNumber);
	}

	protected void SetTextField(string textFieldPath, string text, string shadowPostFix = "Shadow"){
		this.GetTextField(textFieldPath).text = text;
		
		// Pass null or empty to set only the main field; otherwise a field at path plus postfix
		// must exist, or the lookup throws.
		if (String.IsNullOrEmpty(shadowPostFix))
			return;
		
		string shadowPath = textFieldPath + shadowPostFix;
		this.GetTextField(shadowPath).text = text;
	}
	
	protected void playTransition(string labelName = "TransitionOut"){
		// Plays only when the main clip has timeline info containing the label; otherwise it does
		// nothing.
		if (this.mcBhv.movieClip.movieClipInfo != null && this.mcBhv.movieClip.movieClipInfo.labels.ContainsKey(labelName))
			this.mcBhv.movieClip.gotoAndPlay(labelName);
	}
	
	protected void AddListenerToMainMovieClip(string eventName, EventDispatcher.EventCallback callback){
		mcBhv.movieClip.addEventListener(eventName, callback);	
	}
	
	protected void RemoveListenerFromMainMovieClip(string eventName, EventDispatcher.EventCallback callback){
		mcBhv.movieClip.removeEventListener(eventName, callback);	
	}
}
