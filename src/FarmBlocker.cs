/*
 * StateInfo pairs an SWF state name with whether to stop on it. FarmBlocker picks one of these
 * states from its Level, counting back from the end of StateNames, and plays a break sound chosen
 * from its GameObject name. Its combine animation waits for combineDelay, runs the break once,
 * then keeps going until the SWF reports "complete" or a stop frame is reached.
 */
using UnityEngine;

/// <summary>
/// A base class for different versions of blockers; however all blockers from this game will derive from this eventually.
/// </summary>

[System.Serializable]
public class StateInfo
{
    public string StateName = string.Empty;
    public bool IsStopFrame = false;
}

public class FarmBlocker : Blocker
{
	public bool IsBreakableByChainReaction;
	public bool IsBreakableBySuperBomb;
	public bool IsBreakableByBlastUpgradeRadius;
    
    // for breaking effect
    public UnityEngine.Object collectPrefab;

	public StateInfo[] StateNames;

	protected SwfController swfController;
	protected bool animComplete;
	
	/// <summary>
	/// Re-armed by updateCombined whenever combining ends, so each combine runs its break exactly
	/// once.
	/// </summary>
	private bool waitForCombineDelay = true;

	protected override void Start()
	{
		base.Start();
		swfController = this.gameObject.GetComponent<SwfController>();
		if( swfController.IsLoaded == false )
		{
			swfController.OnMovieClipReadyCallback = handleMovieClipReady;
		}
		else
		{
			OnMovieClipReady();
		}
	}

	private void handleMovieClipReady(SwfController swfController)
	{
		OnMovieClipReady();
	}
	
	private void OnMovieClipReady()
	{
		swfController.SwfEventCallback = handleSwfEvent;
		UpdateSprite();
		swfController.AddListener("complete");
	}

	public override void Reset()	// called when we're re-used
	{
		base.Reset();
		
		UpdateSprite();
	}

    private void OnBreak()
    {
        UpdateSprite();
        
        // The sound is chosen by substrings of the GameObject name; "hp1" and "hp2" are checked
        // separately, so a name holding both plays both.
        if (name.Contains("StandardBlocker_A"))
        {
            if (name.Contains("hp1"))
                FarmSoundManager.Instance.Play("Wheat1".GetHashCode());
            
            if (name.Contains("hp2"))
                FarmSoundManager.Instance.Play("Wheat2".GetHashCode());
        }
        else if (name.Contains("StandardBlocker_B"))
        {
            FarmSoundManager.Instance.Play("Corn".GetHashCode());
        }
        else if (name.Contains("HeavyBlocker"))
        {
            FarmSoundManager.Instance.Play("Rock".GetHashCode());
        }
    }

	protected override void updateCombined()
	{
		base.updateCombined();
		if(!IsCombining)
		{
			waitForCombineDelay = true;
		}
	}

	/// <summary>
	/// Returns true while combining should continue. The first phase waits for the delay; the
	/// second waits for animComplete.
	/// </summary>
	protected override bool updateCombineAnimation()
	{
		if(waitForCombineDelay)
		{
			if( combineTime >= combineDelay )
			{
                OnBreak();
				combineDelay = float.MaxValue;
				waitForCombineDelay = false;
			}
			return true;
		}

		return !animComplete;
	}
    
    public override string ToString()
    {
        return string.Empty;
    }
	
	private void handleSwfEvent( string eventName )
	{
		if( eventName == "complete" )
		{
			animComplete = true;
		}
	}

	protected override void PlayRandomAnim( int index )
	{
		// The suffix counts remaining states: with 3 state names at Level 1 it appends 2.
		swfController.gotoAndPlay(RandomIdleAnimationNames[index] + (StateNames.Length - Level));
	}

	protected virtual void UpdateSprite()
	{
		// blocker at level 1 should have no state names, and we have nothing to update on the sprite
		if(StateNames.Length > 0)
		{
			// Example with 3 state names: Level 2 resets to the base clip, while Level 1 selects
			// index 1 and Level 0 selects index 2.
			if(StateNames.Length == (Level + 1))
			{
				if(swfController != null)
				{
					swfController.Reset();
				}
			}
			else
			{
				int nameIndex = Mathf.Clamp(StateNames.Length - Level - 1, 0, StateNames.Length - 1);
				if(swfController != null)
				{
				  // A stop frame has nothing left to play, so the break counts as finished at
				  // once; a playing state waits for the "complete" event.
				  if(StateNames[nameIndex].IsStopFrame)
				  {
				    swfController.gotoAndStop(StateNames[nameIndex].StateName);
					  animComplete = true;
				  }
				  else
          {
            swfController.gotoAndPlay(StateNames[nameIndex].StateName);
					  animComplete = false;
				  }
				}
			}
		}
	}
}
