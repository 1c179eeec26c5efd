/*
 * Drives one level-select node on a map: the LevelNodeState value picks a frame of this clip, and
 * mouse down, up and leave handlers move the node between its normal and pressed looks, raising
 * PressedEvent with the level number on release. PlayAnim starts the unlock or complete animation,
 * and the clip's "complete" event then settles the node into Unlocked or Complete. Each redraw
 * finds the level-number text field and the inner button clip at a path that differs per state,
 * writes the number and plays "Button" plus buttonType. onAdded attaches the handlers and sets
 * inited; until then setState only stores the state.
 */
using UnityEngine;
using pumpkin.events;
using pumpkin.text;
using pumpkin.display;
using System;
using DG;

/// <summary>
/// Values 0 to 3 index levelNodeStates; Complete_Pressed is kept out of that lookup by
/// updateBtnState, and 5 and 6 index animationNames through PlayAnim.
/// </summary>
public enum LevelNodeState
{
	Locked = 0,
	Unlocked = 1,
	Complete = 2,
	Internal_Pressed = 3,
	Complete_Pressed = 4,
	Internal_UnlockAnim = 5,
	Internal_CompleteAnim = 6
}

public class LevelNodeMovieClip : MovieClip
{
	/// <summary>
	/// Frame labels for Locked, Unlocked, Complete and Internal_Pressed, in that order.
	/// </summary>
	string[] levelNodeStates = { "LevelNode_State1", "LevelNode_Normal", "LevelNode_Complete_Normal", "LevelNode_Pressed" };
	/// <summary>
	/// Indexed by (int)LevelNodeState; only indices 5 and 6 hold labels, and PlayAnim is meant for
	/// the two animation states that map there.
	/// </summary>
	string[] animationNames = {string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, "LevelNode_State2", "LevelNode_State5" };

	/// <summary>
	/// Set in onAdded; setState redraws only once it is true, while setLevelNumber redraws
	/// regardless.
	/// </summary>
	bool inited = false;
	string levelNumber;
	/// <summary>
	/// Suffix of the inner button clip's frame label; for example, type 2 plays "Button2".
	/// </summary>
	int buttonType;
	LevelNodeState levelNodeState;

	/// <summary>
	/// True only between a mouse down on this node and the next up or leave, so a release without a
	/// press here raises no PressedEvent.
	/// </summary>
	bool wasPressed = false;
	
	public LevelNodeMovieClip() : base() { }
	public LevelNodeMovieClip(string uri) : base(uri) { }

	public event Action<string> PressedEvent;

	private void init()
	{
	}

	private void onAdded(CEvent e)
	{
		inited = true;
		this.addEventListener("complete", this.onAnimComplete);
		this.addEventListener(MouseEvent.MOUSE_DOWN, this.mouseDownHandler);
		this.addEventListener(MouseEvent.MOUSE_UP, this.mouseUpHandler);
		this.addEventListener(MouseEvent.MOUSE_LEAVE, this.mouseLeaveHandler);
		updateBtnState();
	}

	/// <summary>
	/// Only the two animation states react; "complete" events in any other state leave the node as
	/// it is.
	/// </summary>
	private void onAnimComplete(CEvent e)
	{
		switch (levelNodeState)
		{
			case LevelNodeState.Internal_UnlockAnim:
				setState(LevelNodeState.Unlocked);
				break;
			case LevelNodeState.Internal_CompleteAnim:
				setState(LevelNodeState.Complete);
				break;
		}

	}

	/// <summary>
	/// Leaving restores the unpressed look and clears wasPressed, so a later release over the node
	/// is not taken as a click.
	/// </summary>
	private void mouseLeaveHandler(CEvent e)
	{
		switch (levelNodeState)
		{
			case LevelNodeState.Internal_Pressed:
				setState(LevelNodeState.Unlocked);
				break;

			// updateBtnState for Complete does not reset the inner clip, so the "Pressed" frame
			// set on press must be undone here.
			case LevelNodeState.Complete_Pressed:
				((MovieClip)this.getChildAt(0)).gotoAndStop("Normal");
				setState(LevelNodeState.Complete);
				break;
		}

		wasPressed = false;
	}

    private void mouseUpHandler(CEvent e)
    {
		switch (levelNodeState)
		{
			case LevelNodeState.Internal_Pressed:
				setState(LevelNodeState.Unlocked);
				break;

			case LevelNodeState.Complete_Pressed:
				((MovieClip)this.getChildAt(0)).gotoAndStop("Normal");
				setState(LevelNodeState.Complete);
				break;
		}

		// Locked nodes never report a press, even though mouseDownHandler sets wasPressed for them
		// too.
		if (PressedEvent != null && levelNodeState != LevelNodeState.Locked && wasPressed)
		{
			PressedEvent(levelNumber);
		}
		
		wasPressed = false;
    }

    /// <summary>
    /// Only Unlocked and Complete have pressed looks; other states keep theirs.
    /// </summary>
    private void mouseDownHandler(CEvent e)
    {
		switch (levelNodeState)
		{
			case LevelNodeState.Unlocked:
				setState(LevelNodeState.Internal_Pressed);
				break;

			case LevelNodeState.Complete:
				setState(LevelNodeState.Complete_Pressed);
				break;
		}

		wasPressed = true;
	}

	public void setState(LevelNodeState state)
	{
		levelNodeState = state;

		if (inited)
		{
			updateBtnState();
		}
	}

	public void setLevelNumber(string levelNumber)
	{
		this.levelNumber = levelNumber;
		updateBtnState();
	}

	public void setButtonType(int type)
	{
		buttonType = type;
	}

	/// <summary>
	/// Sets the state directly without updateBtnState; the redraw happens when onAnimComplete calls
	/// setState.
	/// </summary>
	public void PlayAnim(LevelNodeState levelNodeState)
	{
		this.levelNodeState = levelNodeState;
		this.gotoAndPlay(animationNames[(int)levelNodeState]);

		TextField tField = null;
		MovieClip clip = null;
		
		switch (levelNodeState)
		{
			// The unlock animation shows the old box and the new button together, so the number is
			// written into both.
			case LevelNodeState.Internal_UnlockAnim:
				((this.getChildAt(0).getChildByName("oldLevelBox").getChildByName("levelNumber") as DisplayObjectContainer).getChildByName("levelNumberTxt") as TextField).text = levelNumber;
				clip = ((this.getChildAt(0).getChildByName("levelBox").getChildByName("levelButton") as MovieClip));
				tField = (clip.getChildByName("levelNumber") as DisplayObjectContainer).getChildByName("levelNumberTxt") as TextField;
				break;

			case LevelNodeState.Internal_CompleteAnim:
				clip = ((this.getChildAt(0).getChildAt(0).getChildByName("levelBoxHolder").getChildByName("levelBox").getChildByName("levelButton") as MovieClip));
				tField = (clip.getChildByName("levelNumber") as DisplayObjectContainer).getChildByName("levelNumberTxt") as TextField;
				break;
		}

		//Set text for anim
		tField.text = levelNumber;

		//Set btn anim
		if (clip != null)
		{
			clip.gotoAndPlay("Button" + buttonType);
		}
	}

	private void updateBtnState()
	{
		// Complete_Pressed stays on the Complete frame and flips the inner clip to "Pressed"
		// instead.
		if (levelNodeState != LevelNodeState.Complete_Pressed)
		{
			this.gotoAndStop(levelNodeStates[(int)levelNodeState]);
		}

		TextField tField = null;
		MovieClip clip = null;
		
		switch (levelNodeState)
		{
			case LevelNodeState.Locked:
				tField = ((this.getChildAt(0).getChildByName("levelNumber") as DisplayObjectContainer).getChildByName("levelNumberTxt") as TextField);
				break;

			case LevelNodeState.Unlocked:
				clip = ((this.getChildAt(0).getChildAt(0).getChildByName("levelButton") as MovieClip));
				tField = (clip.getChildByName("levelNumber") as DisplayObjectContainer).getChildByName("levelNumberTxt") as TextField;
				break;

			case LevelNodeState.Complete:
				clip = ((this.getChildAt(0).getChildByName("levelBox").getChildByName("levelButton") as MovieClip));
				tField = (clip.getChildByName("levelNumber") as DisplayObjectContainer).getChildByName("levelNumberTxt") as TextField;
				break;

			case LevelNodeState.Internal_Pressed:
				clip = ((this.getChildAt(0).getChildByName("levelButton") as MovieClip));
				tField = (clip.getChildByName("levelNumber") as DisplayObjectContainer).getChildByName("levelNumberTxt") as TextField;
				break;

			case LevelNodeState.Complete_Pressed:
				(this.getChildAt(0) as MovieClip).gotoAndStop("Pressed");
				clip = ((this.getChildAt(0).getChildByName("levelBox").getChildByName("levelButton") as MovieClip));
				tField = (clip.getChildByName("levelNumber") as DisplayObjectContainer).getChildByName("levelNumberTxt") as TextField;
				break;

			// The animation states have no layout here; PlayAnim handles them.
			default:
				break;
		}

		//Set text for anim
		tField.text = levelNumber;
		
		//Set btn anim
		if (clip != null)
		{
			clip.gotoAndPlay("Button" + buttonType);
		}
	}
}
