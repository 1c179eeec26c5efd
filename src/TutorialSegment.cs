/*
 * Runs one step of a tutorial, made up of a mask over the board, a speech bubble, a narrator
 * anchor and other child objects, and completed in the way SegmentCompletionType says. Awake
 * creates a hand pointer when the mask lists valid coordinates, and TransitionFingerIn and
 * TransitionFingerOut animate it. Activate shows the segment with its extra children hidden until
 * ActivateMisc. MOVE segments accept input through IsValid and BUTTON segments pause by disabling
 * the bubble's button. ACTIVATE_PUB segments fill the power-up meter before the transition
 * callback runs. StartTimer and ElapsedSeconds measure wall-clock time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class TutorialSegment : MonoBehaviour
{
	public TutorialMask Mask;
	public GameObject NarratorPosition;
    public TutorialSpeechBubble SpeechBubble;
	public CompletionType SegmentCompletionType;
    public ScalingParent SegmentScalingParent;

    private DateTime timerStart;
    public bool IsDismissing = false;

    public bool IsActive { get { return gameObject.activeSelf; } }
    private GameObject finger;
    private Animator fingerAnimator;

    public enum CompletionType
    {
        BUTTON = 0,
		MOVE,
        ACTIVATE_PUB,
        USE_PUB
    }

    public enum ScalingParent
    {
        TOP_GUI = 0,
        GAME_BOARD
    }

    void Awake()
    {
        if( maskHasValidCoords() )
        {
            // The hand becomes a child of the mask and starts at the first valid coordinate with
            // its y negated; segments without coordinates get no hand.
            finger = Instantiate( Resources.Load( "Tutorial/Hand" ) ) as GameObject;
            finger.transform.parent = Mask.transform;
            fingerAnimator = finger.GetComponent<Animator>();
            finger.transform.position = new Vector3( Mask.validCoords[0].x, -Mask.validCoords[0].y, finger.transform.position.z );
        }
    }

    public void Activate()
    {
        gameObject.SetActive(true);
        // The object is made active first, then DeactivateMisc hides every direct child except the
        // mask, the bubble and the narrator.
        DeactivateMisc();
    }

    public void ExecuteTransitionMethods( System.Action callback)
    {
        if( SegmentCompletionType == CompletionType.ACTIVATE_PUB)
        {
            // The callback waits until the meter coroutine ends; every other completion type calls
            // it at once.
            StartCoroutine( fillPUBMeter( callback ) );
            return;
        }

        callback();
    }
	
	public void DeactivateMisc()
	{
		foreach( Transform child in transform )
		{
			GameObject go = child.gameObject;
			if(go != Mask.gameObject && go != SpeechBubble.gameObject && go != NarratorPosition )
			{
				go.SetActive(false);
			}
		}
	}
    public void TransitionFingerIn()
    {
        // Needs at least two valid coordinates: index 1 is the previous tile, index 0 the current,
        // and the direction between them is passed to the hand's animator.
        Vector2 prevTile = new Vector2( Mask.validCoords[1].x, Mask.validCoords[1].y );
        Vector2 currentTile = new Vector2( Mask.validCoords[0].x, Mask.validCoords[0].y );

        fingerAnimator.SetInteger( "Direction", Mask.DetermineDirection( prevTile, currentTile ) );

        fingerAnimator.SetTrigger( "TransitionIn" );
    }

    public void TransitionFingerOut()
    {
        fingerAnimator.SetTrigger( "TransitionOut" );
    }
	
	public void ActivateMisc()
	{		
		foreach( Transform child in transform )
		{
			GameObject go = child.gameObject;
			if(go != Mask.gameObject && go != SpeechBubble.gameObject && go != NarratorPosition )
			{
				go.SetActive(true);
			}
		}
	}
	
	public bool IsValid( Vector2 inputPosition )
	{
		// Only applicable when using MOVE completion type, also ignore all input unless ready		
		if( SegmentCompletionType == CompletionType.MOVE && Mask.readyForInput )
		{
			foreach( Coord validCoord in Mask.validCoords )
			{
				// Exact float equality, so input must arrive in whole tile coordinates to match.
				if( inputPosition.x == validCoord.x && inputPosition.y == validCoord.y )
				{
					return true;
				}	
			}	
		}
		
		return false;
	}

    public void Pause()
    {
        if( SegmentCompletionType == CompletionType.BUTTON)
        {
            SpeechBubble.DisableButton();
        }
    }

    public void UnPause()
    {
        if( SegmentCompletionType == CompletionType.BUTTON )
        {
            SpeechBubble.EnableButton();
        }
    }

    public void StartTimer()
    {
        // DateTime.Now is wall-clock time, so ElapsedSeconds ignores Time.timeScale.
        timerStart = System.DateTime.Now;
    }

    public float ElapsedSeconds()
    {
        return (float)( System.DateTime.Now - timerStart ).TotalSeconds;
    }
	
	private bool maskHasValidCoords()
	{
		return Mask.validCoords.Count > 0;
	}

    private IEnumerator fillPUBMeter( System.Action callback )
    {
        const float interval = 0.01f;
        float elapsedSeconds = 0.0f;
        FarmGameScene scene = FindObjectOfType<FarmGameScene>();
        GamePUB pub = scene.ActivePUB;
        while( !pub.MeterIsFull() )
        {
            // Frame time accumulates, and one unit is added once more than 0.01 s has built up, so
            // at most one unit goes in per frame; at 60 fps each frame adds one.
            elapsedSeconds += Time.deltaTime;

            if( elapsedSeconds > interval )
            {
                pub.DebugFillBar(1);
                elapsedSeconds = 0.0f;
            }

            yield return 0;
        }

        // Once the meter is full, the power-up is marked as ready to activate, and only then does
        // the tutorial continue through the callback.
        pub.OnPUBCanBeActivated();

        callback();
    }
}
