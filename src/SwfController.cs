/*
 * Indexes a SWF's display tree, found through a MovieClipBehaviour in the children, so clips can
 * be driven by name. Start builds lookups of movie clips by class name, instance name and frame
 * label, plus text fields by instance name. It then checks the configured animation labels, fires
 * the ready callback and only afterwards sets IsLoaded. Later calls look up entries in these
 * dictionaries, and missing keys throw. Clip events added through AddListener all reach a single
 * SwfEventCallback as event-type strings.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using pumpkin.swf;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;

public class SwfController : MonoBehaviour
{
	public string[] animations;
	/// <summary>
	/// With these flags off, a duplicate key logs a warning; the first entry is kept either way.
	/// </summary>
	public bool ignoreDuplicateLabel;
	public bool ignoreDuplicateClassName;
	public bool ignoreDuplicateInstanceName;

	/// <summary>
	/// Maps each frame label to the clip whose timeline has it, so label playback goes to that clip
	/// and not the root.
	/// </summary>
	private Dictionary<string, MovieClip> movieClipsLookupByLabel;
	private Dictionary<string, MovieClip> movieClipsLookupByClassName;
	private Dictionary<string, MovieClip> movieClipsLookupByInstanceName;
	private Dictionary<string, TextField> textFieldLookupByInstanceName;
	protected MovieClipBehaviour mcBhv;
	protected MovieClip movieClip;
	protected Stage stage;
	private Color colorTransform;
	
    virtual protected MovieClipBehaviour GetMovieClipBehaviour()
    {
        return this.GetComponentInChildren<MovieClipBehaviour>();
    }

	virtual protected void Start(){
		this.mcBhv = this.GetMovieClipBehaviour();
		this.movieClip = this.mcBhv.movieClip;
		this.processSwf();
		this.processAnimInfo();
		// The callback fires before IsLoaded becomes true. Listeners attached later must check
		// IsLoaded instead, as DestroyOnSwfEvent does.
		if (OnMovieClipReadyCallback != null)
			OnMovieClipReadyCallback(this);
		this.IsLoaded = true;
	}

	public delegate void OnMovieClipReadyDelegate(SwfController swfController);
	public OnMovieClipReadyDelegate OnMovieClipReadyCallback { set; get; }

	public bool IsLoaded{
		private set;
		get;
	}

	protected void processSwf(){
		this.movieClipsLookupByLabel = new Dictionary<string, MovieClip>();
		this.movieClipsLookupByClassName = new Dictionary<string, MovieClip>();
		this.movieClipsLookupByInstanceName = new Dictionary<string, MovieClip>();
		this.textFieldLookupByInstanceName = new Dictionary<string, TextField>();
		Stage stage = mcBhv.stage;
		int numOfChildren = stage.numChildren;
		
		this.stage = stage;

		// Depth-first walk from every stage child; null children are skipped.
		for(int i = 0; i < numOfChildren; i++){
			DisplayObject childObj = stage.getChildAt(i);
			if (childObj != null)
				processSwf(childObj);
		}
	}

	protected void processSwf(DisplayObject disObj){
		if (disObj is MovieClip){
			MovieClip mc =  (disObj as MovieClip);
			if (mc.movieClipInfo != null){
				if (!this.movieClipsLookupByClassName.ContainsKey(mc.movieClipInfo.className))
					movieClipsLookupByClassName.Add(mc.movieClipInfo.className, mc);
				else if (!this.ignoreDuplicateClassName)
					Debug.LogWarning("Swf Content Error: duplicate ClassName >> " + mc.movieClipInfo.className);
			}
				
			
			if (!String.IsNullOrEmpty(mc.name)){
				if (!this.movieClipsLookupByInstanceName.ContainsKey(mc.name))
					movieClipsLookupByInstanceName.Add(mc.name, mc);
				else if (!this.ignoreDuplicateInstanceName)
					Debug.LogWarning("Swf Content Error: duplicate Instance Name >> " + mc.name);
			}
			
			if (mc.movieClipInfo != null){
				// Every label of the clip is registered, so one clip can appear under several
				// label keys.
				foreach(var item in mc.movieClipInfo.labels){
					if (!this.movieClipsLookupByLabel.ContainsKey(item.Key))
						movieClipsLookupByLabel.Add(item.Key, mc);
					else if (!this.ignoreDuplicateLabel)
						Debug.LogWarning("Swf Content Error: duplicate Label >> " + item.Key);
				}
			}
			
			int innerNumOfChildren = mc.numChildren;
			for(int i = 0; i < innerNumOfChildren; i++){
				DisplayObject childObj = mc.getChildAt(i);
				if (childObj != null)
					processSwf(childObj);
			}
		}else if (disObj is TextField){
			TextField txtField = disObj as TextField;
			if (!this.textFieldLookupByInstanceName.ContainsKey(txtField.name))
				textFieldLookupByInstanceName.Add(txtField.name, txtField);
			else if (!this.ignoreDuplicateInstanceName)
				Debug.LogWarning("Swf Content Error: duplicate textfield Instance Name >> " + txtField.name);
		}
	}

	protected void processAnimInfo(){
		// Missing labels are only logged; a later gotoAndPlay with such a label throws
		// KeyNotFoundException.
		foreach(var anim in this.animations){
			if (!movieClipsLookupByLabel.ContainsKey(anim))
				Debug.LogError("Frame Label [" + anim + "] not found");
		}
	}

	virtual public void Reset(){
		// Puts every class-named clip and the root clip on frame 1.
		foreach(var item in movieClipsLookupByClassName.Values)
			item.gotoAndStop(1);
		movieClip.gotoAndStop(1);
	}

	virtual public void gotoAndPlay(string label){
		movieClipsLookupByLabel[label].gotoAndPlay(label);
	}

	virtual public void gotoAndPlay(int frame){
		movieClip.gotoAndPlay(frame);
	}

	public void gotoAndStop(string label){
		movieClipsLookupByLabel[label].gotoAndStop(label);
	}

	public bool hasFrameWithLabel(string label){
		return movieClipsLookupByLabel.ContainsKey(label);
	}

	public bool isPlaying(){
		// True as soon as any class-named clip is playing; false when there are none.
		foreach(string movieClipName in movieClipsLookupByClassName.Keys)
			if (isPlaying(movieClipName))
				return true;
		return false;
	}
	
	public bool isPlaying(string movieClipName){
		var mc = movieClipsLookupByClassName[movieClipName];
		// playState values 1 and 2 count as playing.
		return mc.playState == 1 ||
			   mc.playState == 2;
	}

	public bool isStopped(){
		// True only when every class-named clip has playState 0, and true for an empty lookup.
		foreach(string movieClipName in movieClipsLookupByClassName.Keys)
			if (!this.isStopped(movieClipName))
				return false;
		return true;
	}
	
	public bool isStopped(string movieClipName){
		var mc = movieClipsLookupByClassName[movieClipName];
		return mc.playState == 0;
	}
	
	public void SetVisible(string movieClipName, bool visible){
		var mc = movieClipsLookupByInstanceName[movieClipName];
		mc.visible = visible;
	}
	
	public void SetText(string textFieldName, string text){
		var tf = textFieldLookupByInstanceName[textFieldName];
		tf.text = text;
	}
	
	public void AddListener(string eventName){
		// Adds the listener to every class-named clip, so the same event from several clips
		// reaches the callback several times.
		foreach(string movieClipName in movieClipsLookupByClassName.Keys)
			this.AddListener(movieClipName, eventName);
	}

	public void RemoveListener(string eventName){
		foreach(string movieClipName in movieClipsLookupByClassName.Keys)
			this.RemoveListener(movieClipName, eventName);
	}
	
	public void AddListener(string movieClipName, string eventName){
		var mc = movieClipsLookupByClassName[movieClipName];
		mc.addEventListener(eventName, eventCallback);
	}

	public void RemoveListener(string movieClipName, string eventName){
		var mc = movieClipsLookupByClassName[movieClipName];
		mc.removeEventListener(eventName, eventCallback);
	}

	virtual protected void eventCallback(CEvent e){
		// Only one subscriber is possible: assigning SwfEventCallback replaces the previous
		// handler.
		if (SwfEventCallback != null)
			SwfEventCallback(e.type);
	}
	
	public delegate void SwfEventDelegate(string eventName);
	public SwfEventDelegate SwfEventCallback { set; get; }

	public bool IsHidden{
		set{
			this.movieClip.visible = !value;
		}
	}

	public Color ColorTransform{
		set{
			this.colorTransform = value;
			// The value is also kept in a field, but the getter reads the clip's current value.
			this.mcBhv.movieClip.colorTransform = this.colorTransform;
		}
		get{
			return this.mcBhv.movieClip.colorTransform;
		}
	}
}
