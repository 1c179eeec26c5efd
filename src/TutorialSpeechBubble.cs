/*
 * Speech bubble for tutorial segments that records an OK press, plays scale-in and scale-out
 * animations, and runs a stored callback when scale-out ends. DisableButton and EnableButton
 * toggle both the buttonOK control and a flag that makes handleClick ignore clicks.
 */
using System;
using UnityEngine;

public class TutorialSpeechBubble : SwfScreen
{
    public bool buttonPressed { get; private set; }
    Animator animator;
    Action scaleOutCallBack;
    bool amEnabled = true;

    void Awake()
    {        
        buttonPressed = false;
    }

    protected override void handleClick( String buttonName )
    {
        // Any button name counts as a press; once set, buttonPressed stays true, since nothing
        // here resets it after Awake.
        if( !amEnabled ) return;
        buttonPressed = true;
    }

    /// <summary>
    /// The Animator is fetched on first use by either scale method and kept.
    /// </summary>
    public void ScaleIn()
    {
        if( animator == null )
            animator = gameObject.GetComponent<Animator>();

        animator.SetTrigger( "ScaleIn" );
    }

    public void ScaleOut( Action scaleOutCallBack )
    {
        this.scaleOutCallBack = scaleOutCallBack;

        if( animator == null )
            animator = gameObject.GetComponent<Animator>();

        animator.SetTrigger( "ScaleOut" );
    }

    // this is the animator's scale out callback
    public void OnScaledOut()
    {
        scaleOutCallBack();
    }

    public void DisableButton()
    {
        amEnabled = false;
        GetButton( "buttonOK" ).Disable();
    }

    public void EnableButton()
    {
        amEnabled = true;
        GetButton( "buttonOK" ).Enable();
    }
}
