/*
 * Tutorial overlay that, on the first OK press, plays the "Level<N>Finish" animation and raises
 * GuideComplete once it stops playing.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class NewbieGuide : SwfScreen
{
    public string NewbieTutorialNumber = null;
	private bool clicked = false;
    public event Action GuideComplete;

    protected override void Start()
    {
        base.Start();
        this.registerButtonManually("buttonOK");
    }

    protected override void handleClick(string buttonName)
    {
        switch (buttonName)
        {
            case "buttonOK":
				// clicked keeps repeated presses from restarting the animation or coroutine.
				if (!clicked) {
					this.gotoAndPlay("Level" + NewbieTutorialNumber + "Finish");
					StartCoroutine ("waitForFinish");
					clicked = true;
				}				
			break;
        }
    }

    private IEnumerator waitForFinish()
    {
        // Polls once per fixed update until the animation stops.
        while (this.IsPlaying())
        {
			yield return new WaitForFixedUpdate();
		}
        if (GuideComplete != null)
        {
            GuideComplete();
        }
        yield return null;
    }
}
