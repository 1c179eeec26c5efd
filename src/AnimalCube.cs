/*
 * Drives an animal cube: it tracks a level, maps that level to scores and to SWF animation states,
 * and animates merges in which other animal cubes slide into it. CombineWithOtherAnimal makes a
 * cube slide toward a target and adds it to the target's absorbingCubes. Upgrade raises the
 * target's level. Each frame, updateCombineAnimation moves the sliding cubes, and the target
 * redraws once its list is empty. Idle animations, picking, hints and shuffles all drive the same
 * CubeSwfController, and IsShuffling and blockIdleAnims decide which of them may start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// A class for cube types that are animals.
/// </summary>
public class AnimalCube : TweenedCube
{
	/// <summary>
	/// Upper bound of the zero-based level passed to setCubeLevel in UpdateSprite, so Level 5 or
	/// higher still maps to 3.
	/// </summary>
	public static readonly int AC_MAXLEVEL = 3;
	
	public string selectSound;
	public string combineSound;    // for caterpillar/butterfly
	public string escalateSound01; // when combining more than 4 (escalade leading to combined spaheroid)
	public string escalateSound02;
	public string escalateSound03;
	public string escalateSound04;
	public UnityEngine.Object CollectPrefab;
  
  	/// <summary>
  	/// Indexed by Level - 1, so Level must be 1 to 4 here: Level 1 scores 50 and Level 4 scores
  	/// 200; level 1 scores 0 on eggcellent.
  	/// </summary>
  	public int[] ScoreForLevel = { 50, 75, 100, 200 };
  	public int[] ScoreForLevelOnEggcellent = { 0, 200, 400, 600 };
  
	/// <summary>
	/// This cube's level (useful for stars)
	/// </summary>
	public int Level { get; private set; }

	public bool IsUpgrading { get; private set; }
	public Transform UpgradeProjectile { get; private set; }

	protected AnimalCube CombineTarget { get; set; }
    public int afterCombineExplosionType { get; set; }

    // variables for facing the opposite direction when the character is idling
    private bool isFacingRight = true;
    private float duration = 0.3f;
    private float strength = 0.2f;
    private int vibrato = 10;
    private float randomness = 2f;
    

    /// <summary>
    /// Fetched in Start, so members that run before Start check it for null.
    /// </summary>
    private CubeSwfController swfController;
    /// <summary>
    /// Set per combine to three times the starting distance, so a slide takes about a third of a
    /// second of game time at a speed multiplier of 1.
    /// </summary>
    private float slideToCombineSpeed;
    /// <summary>
    /// Cubes still sliding into this one; each removes itself on arrival, and destroyed ones are
    /// pruned every combine frame.
    /// </summary>
    protected List<AnimalCube> absorbingCubes;
    protected bool isAbsorbingCubes;

    public bool IsShuffling { get; private set; }
    private Vector2 shuffleTarget;
    private bool waitingForShuffle;
    /// <summary>
    /// Set by one-off animations so random idle animations can't interrupt them; any SWF event
    /// clears it again.
    /// </summary>
    private bool blockIdleAnims;

	public enum ANIM_STATES
	{
		DROP = 0,
		SNAPBACK_H,
		SNAPBACK_V,
		FLY,
		DIZZY_DUE_TO_FART,	// used for kludge; so fly/snapback SWF state can be reset (fly/fart transition)
		SHAKE,
	}

	public override bool IsHidden
	{
		set
		{
			base.IsHidden = value;

			if( swfController!=null )	// in case called before started
			{
				swfController.IsHidden=value;
			}
		}
	}


	public bool IsPicked
	{
		set
		{
			if( value )
			{
              FarmSoundManager.Instance.Play(selectSound.GetHashCode());
              if (!DOTween.IsTweening(transform))
              {
                  // Skipped while any tween runs on the transform, so repeated picks don't stack
                  // shakes on top of each other.
                  transform.DOShakeScale(duration, strength, vibrato, randomness);
              }
			}

            if( swfController != null )
			{
				swfController.IsHighlighted = value;
			}
		}
	}

  public override int Score
  {
    get
    {
      return ScoreForLevel[Level - 1];
    }
  }

  public int ScoreForEggcellent
  {
    get
    {
      return ScoreForLevelOnEggcellent[Level - 1];
    }
  }

  protected virtual CubeSwfController GetSwfController()
  {
    return GetComponent<CubeSwfController>();
  }

  void Awake()
  {
    absorbingCubes = new List<AnimalCube>();
  }
	
	protected override void Start()
	{
		base.Start();
		
		Level = 1;
		
		swfController = GetSwfController();
    
		// Must be hooked before the load check, because onMovieClipReady registers the "complete"
		// listener that reaches this handler.
		swfController.SwfEventCallback = CompleteEventHandler;
		
		if( swfController.IsLoaded == true )
		{
			onMovieClipReady(swfController);
			swfController.gotoAndStop("TurnLeft");
		}
		else
		{
			swfController.OnMovieClipReadyCallback = onMovieClipReady;
		}
	}
	
	private void onMovieClipReady( SwfController swfCtrl )
	{
		swfController.AddListener("complete");
		UpdateSprite();
	}

	public override void Reset()	// called when we're re-used
	{
		base.Reset();

		IsUpgrading = false;//flag controlling processing of combine animation (only in AnimalCube)
		blockIdleAnims = false;
		Level = 1;
		CombineTarget = null;
		UpgradeProjectile = null;
        // A pooled cube must not keep cubes from its previous combine, or its combine animation
        // would wait on them.
        absorbingCubes.Clear();
        isAbsorbingCubes = false;
		if( swfController )
		{						// safe anywhere because we restore base state where necessary
			swfController.Reset();
		}
		UpdateSprite();
	}
	
    public void ClearCombinationFlags()
    {
        IsCombining = false;
        isAbsorbingCubes = false;
    }

	protected override void Update()
	{
		base.Update();

		// Shuffling ends only after the delayed trigger has fired and the IdleAnims clip has
		// stopped, which keeps the other animation calls blocked for the whole shuffle.
		if (IsShuffling && swfController.isStopped("IdleAnims") && !waitingForShuffle) {
			IsShuffling = false;
		}
	}
	
	protected override void PlayRandomAnim( int index )
	{
        if (IsShuffling || blockIdleAnims)
            return;

        // no animations for eggcellent cubes
        if (Level > 2)
            return;

		string animationName = RandomIdleAnimationNames[index];
		// "Turn" alternates sides: facing right plays TurnLeft and flips the flag, so the next
		// turn plays TurnRight.
		if (animationName == "Turn")
		{
			if (isFacingRight)
			{
                swfController.gotoAndPlay("TurnLeft");
            }
			else
			{
                swfController.gotoAndPlay("TurnRight");
			}
			isFacingRight = !isFacingRight;

		}
		else
		{
			swfController.gotoAndPlay(animationName);
		}
	}

	/// <summary>
	/// Upgrade the level of this animal and react appropriately (especially animation wise).
	/// </summary>
	/// <param name="newLevel">New level.</param>
	public void Upgrade(int newLevel, Transform upgradeProjectile = null, float delay = 0.0f)
	{
        // The base combine starts first; the level is raised after it, so the later sprite update
        // shows the new level.
        Combine(delay);

		IsUpgrading = true;
		Level = newLevel;

        // While cubes are still sliding in, the redraw waits for the last arrival in
        // updateCombineAnimation, and no projectile is stored.
        if (absorbingCubes.Count > 0)
            return;

		UpgradeProjectile = upgradeProjectile;
		if(UpgradeProjectile != null)
		{
			// Pushing the delay to infinity stops the timed redraw, so the sprite changes only in
			// UpgradeProjectileHit.
			combineDelay = float.MaxValue; //upgrade occurs at end of Projectile animation instead.
		}
	}

	public void CancelUpgrade()
	{
		IsUpgrading = false;
	}

	public void UpgradeProjectileHit()
	{
		UpgradeProjectile = null;
		UpdateSprite();
	}
	
    /// <summary>
    /// Returns true while this cube's combine animation should keep running. It covers three roles:
    /// waiting for a projectile, absorbing other cubes, or sliding into a target.
    /// </summary>
    protected override bool updateCombineAnimation()
    {
        if( combineTime >= combineDelay )
        {
            UpdateSprite();
            // Makes the timed redraw fire only once.
            combineDelay = float.MaxValue;
        }

        removeDeadCubes(absorbingCubes);

        if (UpgradeProjectile)
            return true;

        if (CombineTarget == null && !isAbsorbingCubes)
        {
            // With no slide and nothing to absorb, it keeps running only while the base flags a
            // fresh combine or the timed redraw is still pending.
            return JustCombined || combineDelay != float.MaxValue;
        } 

        if (isAbsorbingCubes)
        {
            if (absorbingCubes.Count > 0)
                return true;

            isAbsorbingCubes = false;
            UpdateSprite();
            return false;
        } 
        else
        {
            Vector3 combineTargetPosition = CombineTarget.transform.position;
            Vector3 position = transform.position;
            // Matching depth before measuring keeps the distance purely in the plane of the board.
            position.z = combineTargetPosition.z;
            transform.position = position;

            float distanceToTarget = Vector3.Distance(combineTargetPosition, transform.position);
            // Example: a distance of 2 gives speed 6; at deltaTime 0.02 and multiplier 1 each step
            // is 0.12.
            float stepDistance = slideToCombineSpeed * M3Time.deltaTime * CubeSpeedMultiplier;

            // either reset our position or head towards the target
            if (distanceToTarget <= stepDistance)
            {
                if (CombineTarget.absorbingCubes.Contains(this))
                    CombineTarget.absorbingCubes.Remove(this);

                CombineTarget = null;
                transform.position = combineTargetPosition;
                return false;
            }
            else
            {
                Vector3 travelDirection = combineTargetPosition - transform.position;
                travelDirection.Normalize();

                transform.Translate(travelDirection * stepDistance);

                position = transform.position;
                // Keeps the sliding cube at a depth just off the target's while it moves, since
                // Translate may have changed z.
                position.z = combineTargetPosition.z + 0.1f;
                transform.position = position;

                return true;
            }
        }
    }

    /// <summary>
    /// escalationLevel picks the sound: below 1 plays combineSound, 1 to 3 play escalateSound01 to
    /// escalateSound03, and above 3 plays escalateSound04.
    /// </summary>
    public void CombineWithOtherAnimal(AnimalCube targetCube, int escalationLevel = 0)
    {
        // special sound for caterpillar/butterfly combine
        if (escalationLevel < 1)
            FarmSoundManager.Instance.Play(combineSound.GetHashCode());
        else if (escalationLevel == 1)
            FarmSoundManager.Instance.Play(escalateSound01.GetHashCode());
        else if (escalationLevel == 2)
            FarmSoundManager.Instance.Play(escalateSound02.GetHashCode());
        else if (escalationLevel == 3)
            FarmSoundManager.Instance.Play(escalateSound03.GetHashCode());
        else if (escalationLevel > 3)
            FarmSoundManager.Instance.Play(escalateSound04.GetHashCode());

		CombineTarget = targetCube;
		slideToCombineSpeed = Vector3.Distance(CombineTarget.transform.position, transform.position) * 3.0f;

		targetCube.absorbingCubes.Add(this);
		// Marks the target as absorbing, so its combine animation runs until every registered cube
		// arrives.
		targetCube.isAbsorbingCubes = true;
	}

	protected override void updateCombined()
	{
		base.updateCombined();

		// When IsDestroyed is set on an upgrading cube, both flags are cleared and the rotation
		// reset, so the upgraded cube is not left marked destroyed.
		if(IsUpgrading && IsDestroyed)
		{
			IsUpgrading = false;
            IsDestroyed = false;    // a kludge for IceWall :(
            transform.rotation = Quaternion.identity;
		}
	}

	public void PlayAnimation( string animationName )
	{
		if( swfController == null || swfController.IsLoaded == false || IsShuffling )
		{
			return;
		}

		swfController.gotoAndPlay(animationName);
        // Blocks idle animations until the next SWF event clears the flag.
        blockIdleAnims = true;
	}

	public override void Hint()
	{
		base.Hint();
		if( swfController == null || swfController.IsLoaded == false || IsShuffling )
		{
			return;
		}
		swfController.gotoAndPlay("Hint");
	}

	public override string ToString()
	{
		return "";
	}

	public override string ShortName()
    {
        return base.ShortName() + (Level > 1 ? Level.ToString() : string.Empty);
	}

	private void UpdateSprite()
	{
		if( swfController == null || swfController.IsLoaded == false || IsShuffling )
		{
			return;
		}

		if( swfController != null )
		{
			// Example: Level 1 passes 0 and Level 4 passes 3.
			int cubeLevel = Mathf.Clamp(Level - 1, 0, AC_MAXLEVEL);
			swfController.setCubeLevel(cubeLevel);
			// Level 3 queues Stage3Loop and Level 4 queues Stage4 right after Combine; other
			// levels play only Combine.
			switch(Level)
			{
				case 3:
                    swfController.gotoAndPlay("Combine");
					swfController.gotoAndPlay("Stage3Loop");
					break;
				case 4:
					swfController.gotoAndPlay("Combine");
					swfController.gotoAndPlay("Stage4");
					break;
				default:
					swfController.gotoAndPlay("Combine");
					break;
			}
        }
    }
	
	public override void PlayAnimation( int animation )
	{
		if((swfController == null) || (swfController.IsLoaded == false) || (IsShuffling))
		{
			return;
		}

		switch((ANIM_STATES)animation)
		{
			case ANIM_STATES.DROP:
                swfController.gotoAndPlay("Land");
				break;
			case ANIM_STATES.SNAPBACK_H:
                swfController.gotoAndPlay("SnapBack_H");
				break;
			case ANIM_STATES.SNAPBACK_V:
				swfController.gotoAndPlay("SnapBack_V");
				break;
			case ANIM_STATES.FLY:
				// The listener makes the clip raise flyComplete, which CompleteEventHandler relays
				// as CubeFlyComplete and which also unblocks idle animations.
				swfController.AddListener("flyComplete");
				swfController.gotoAndPlay("FlyingCube");
				blockIdleAnims = true;
				break;
			case ANIM_STATES.DIZZY_DUE_TO_FART:
				swfController.AddListener("fartComplete");
				swfController.gotoAndPlay("FartingCube");
				blockIdleAnims = true;
				break;
			case ANIM_STATES.SHAKE:
                swfController.gotoAndPlay("Shake");
				blockIdleAnims = true;
				break;
		}
	}

	public void Shuffle(int targetX, int targetY)
	{
		IsShuffling = true;
		waitingForShuffle = true;
		shuffleTarget = new Vector2( targetX, targetY );

		// Started by name so the delay runs as a coroutine without blocking the caller.
		StartCoroutine("ShuffleWithDelay");
	}

	IEnumerator ShuffleWithDelay()
	{
		// A random wait of 0 to 0.125 seconds staggers shuffling cubes so they don't all jump at
		// once.
		yield return new WaitForSeconds(Random.value / 8.0f);

        Animator animator = GetComponent<Animator>();
		if(waitingForShuffle)
		{
			animator.SetTrigger("Shuffle");
		}
		// Cleared after the trigger, which lets Update end the shuffle once the idle clip stops.
		waitingForShuffle = false;
	}

	// swf event handler
	private void CompleteEventHandler( string eventName )
	{
		if( eventName == "flyComplete" )
		{
			Messenger.Invoke("CubeFlyComplete");
		}
		else if( eventName == "fartComplete" )
		{
			Messenger.Invoke("CubeFartComplete");
		}
		// Any SWF event, including plain "complete", re-enables idle animations.
		blockIdleAnims = false;
	}

	private void moveToTarget()
	{
		Move( (int)shuffleTarget.x, (int)shuffleTarget.y, null, true );
	}

	public void OnShuffleJumpedUp()
	{
		moveToTarget();
	}

	private void removeDeadCubes(List<AnimalCube> list)
	{
        // Iterating backwards keeps the remaining indices valid after a removal.
        for (int i = list.Count - 1; i >= 0; i--)
        {
            if (list[i].IsDestroyed)
                list.Remove(list[i]);
        }
    }

	public void OnShuffleJumpedDown()
	{
	}
}
