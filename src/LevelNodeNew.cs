/*
 * Drives one level-select node: its label, lock state, up to three star icons, animator states and
 * tap detection. The property setters push each change straight into the Stars objects and the
 * Animator. OnEnable reassigns those properties to themselves so the display is rebuilt whenever
 * the node becomes active. Input runs through a three-state LevelNodeFlow that Update steps only
 * while the node is unlocked: Normal waits for a press on the node's collider, Down follows the
 * held input, and Clicked raises ClickedEvent with the label text before handing back Normal.
 */
using UnityEngine;
using System;
using System.Collections;

public class LevelNodeNew : MonoBehaviour
{
    //Event
    public event Action <string> ClickedEvent;

    //Const
    int FINAL_ANIM_HASH = Animator.StringToHash("UnlockLevelAnimation.LevelNodeEffect");

    //Ref
    public TextMesh Text;
    public GameObject[] Stars;

    public bool EnableInput = false;
    public Camera InputCamera;
    BoxCollider collisionBox;
    bool isHit = false;

    public Animator animator; 

    #region Properties

    private bool isLocked = true;
    public bool IsLocked
    {
        get
        {
            return isLocked;
        }
        set
        {
            isLocked = value;

            if ( animator != null )	
                animator.Play( isLocked ? "LevelNodeLock" : "LevelNodeIdle" );
        }
    }

    int starCount;
    public int StarCount
    {
        get 
        { 
            return starCount; 
        }
        set
        {
            starCount = value;
            // Enable / Disable stars
            for ( int i = 0; i < 3; i++ )
            {
                // Stars must hold at least three entries. The first value stars are shown, so
                // value 2 shows indices 0 and 1 and hides index 2.
                Stars[ i ].SetActive( i < value );
            }

            // Play animation
            if ( value >= 0 && value <= 3 ) {
                // Reached only for values 0 to 3; for example, value 2 fires staticStar2. Other
                // values still update the icons but fire no trigger.
                animator.SetTrigger( "staticStar" + value ) ;
            }
        }
    }

    /// <summary>
    /// The getter is private; the same label text is what ClickedEvent passes on.
    /// </summary>
    public string LevelNumber
    {
        private get
        {
            return Text.text;
        }
        set
        {
            Text.text = value;
        }
    }

    public object userData { get; set; }
    #endregion // Properties

    // Animation for play when unlock node
    bool justUnlocked = false;
    bool isHighlighted = false;

    /// <summary>
    /// Coroutine that fires the Unlock trigger and then yields one frame at a time until layer 1
    /// reports the final state, so it finishes only after that state is entered. justUnlocked makes
    /// OnEnable jump straight to that state later.
    /// </summary>
    public IEnumerator PlayUnlockAnimation()
    {
        justUnlocked = true;

        animator.SetTrigger( "Unlock" );
        while ( animator.GetCurrentAnimatorStateInfo( 1 ).nameHash != FINAL_ANIM_HASH )
        {
            yield return 0;
        }
    }

    #region Animation
    public void AnimateStars()
    {
        animator.SetInteger( "stars", StarCount );  
    }
    public void HighLight() 
    {
        isHighlighted = true;

        animator.SetTrigger( "Highlight" );
    } // Play Highlight Animation

    public void ResetStars() 
    {
        animator.SetTrigger( "resetStars" );
    } // Play animation to reset to no star state 
    #endregion

    #region MonoBehavior

    // states
    LevelNodeFlow states;

    void Start()
    {
        states = new LevelNodeFlow();
        // Installs the node's own handlers for each state. Each handler reads input and returns
        // the state to hand back to the flow.
        states.SetUpdateDelegate( NormalStateUpdate, (int)LevelNodeFlow.LevelNodeState.Normal );
        states.SetUpdateDelegate( ClickedStateUpdate, (int)LevelNodeFlow.LevelNodeState.Clicked );
        states.SetUpdateDelegate( DownStateUpdate, (int)LevelNodeFlow.LevelNodeState.Down );
        collisionBox = GetComponentInChildren<BoxCollider>();

        // IsLocked and StarCount may have been set before Start ran, so the matching lock or idle
        // state and the star icons are applied again here.
        animator.Play( IsLocked ? "LevelNodeLock" : "LevelNodeIdle" );

        // Enable / Disable stars
        for ( int i = 0; i < 3; i++ ) {
            Stars[ i ].SetActive( i < StarCount );
        }

        // The flow starts in Normal.
        states.Activate();
    }

    void OnEnable()
    {
        // These self-assignments rerun the setters, which replays the lock or idle animation and
        // refreshes the star icons on every enable.
        IsLocked = IsLocked;

        // A node that was unlocked or highlighted skips the animation and jumps straight to the
        // final unlock state.
        if ( justUnlocked || isHighlighted )
        {
            animator.Play( FINAL_ANIM_HASH );
        }

        StarCount = StarCount;
    }
    #endregion // MonoBehavior


    #region Input
    private bool CheckColliderHitTest()
    {
        // Falls back to the main camera. Only the nearest collider within 70 units along the ray
        // is checked, so another collider in front of the node blocks the tap.
        Camera cam = InputCamera != null ? InputCamera : Camera.main;
        Ray ray = cam.ScreenPointToRay( M3InputManager.GetInstance().GetScreenInputPosition() );
        RaycastHit hit;
        Physics.Raycast( ray, out hit, 70f );
        return hit.collider == collisionBox;
    }
    #endregion // Input

    #region GameFlow
    class LevelNodeFlow : GameFlow
    {
        public LevelNodeFlow()
        {
            // Count sizes the array to exactly the three real states. Each placeholder Update
            // returns its own state.
            states = new GameFlow.State[ (int)LevelNodeState.Count ];

            states[ (int)LevelNodeState.Normal ] = new GameFlow.State( (int)LevelNodeState.Normal );
            states[ (int)LevelNodeState.Down ] = new GameFlow.State( (int)LevelNodeState.Down );
            states[ (int)LevelNodeState.Clicked ] = new GameFlow.State( (int)LevelNodeState.Clicked );
            states[ (int)LevelNodeState.Normal ].Update = () => { return GetState( (int)LevelNodeState.Normal ); };
            states[ (int)LevelNodeState.Down ].Update = () => { return GetState( (int)LevelNodeState.Down ); };
            states[ (int)LevelNodeState.Clicked ].Update = () => { return GetState( (int)LevelNodeState.Clicked ); };
        }

        public virtual void Activate()
        {
            Start( (int)LevelNodeState.Normal );
        }

        public enum LevelNodeState
        {
            Normal,
            Down,
            Clicked,
            Count
        }
    }
    #endregion

    /// <summary>
    /// Fires once per click with the label text, then hands back Normal, so the next update waits
    /// for a fresh press.
    /// </summary>
    private GameFlow.State ClickedStateUpdate()
    {
        if ( ClickedEvent != null )
        {
            ClickedEvent( Text.text );
        }
        return states.GetState( (int)LevelNodeFlow.LevelNodeState.Normal );
    }
    /// <summary>
    /// While the input is held over the collider, the node stays Down, and a release moves it to
    /// Clicked. Dragging off while still held, disabled input or any other input returns it to
    /// Normal. Both exits restore the idle animation.
    /// </summary>
    private GameFlow.State DownStateUpdate()
    {
        if ( EnableInput  )
        {
            if ( M3InputManager.GetInstance().GetInputHold() )
            {
                if ( CheckColliderHitTest() )
                {
                    return states.GetState( (int)LevelNodeFlow.LevelNodeState.Down );
                }	
            }
            else if ( M3InputManager.GetInstance().GetInputReleased() )
            {
                animator.Play( "LevelNodeIdle" );
                return states.GetState( (int)LevelNodeFlow.LevelNodeState.Clicked );
            }
        }
        animator.Play( "LevelNodeIdle" );
        return states.GetState( (int)LevelNodeFlow.LevelNodeState.Normal );
    }

    private GameFlow.State NormalStateUpdate()
    {
        // A press counts only when it starts over this node's collider; the pressed animation is
        // then played.
        if ( EnableInput && M3InputManager.GetInstance().GetInputPressed() && CheckColliderHitTest() )
        {
            animator.Play( "LevelNodePressed" );
            return states.GetState( (int)LevelNodeFlow.LevelNodeState.Down );
        }
        return states.GetState( (int)LevelNodeFlow.LevelNodeState.Normal );
    }
    void Update()
    {
        // Locked nodes skip the flow entirely, so they ignore taps.
        if ( IsLocked )
        {
            return;
        }
        states.Update();
    }
}
