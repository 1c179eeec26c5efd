/*
 * Shows the countdown for the starter pack bundle on a Flash-style screen and opens the starter
 * pack popup when it is clicked. Each frame, the remaining time is read again, but the labels are
 * only rewritten when the seconds or minutes drop. Once the time goes negative, updating stops and
 * the popup is opened unless one is already shown.
 */
using System;
using DG.Tweening;
using UnityEngine;


public class EventBundleButton : SwfScreen
{
    /// <summary>
    /// Set once the remaining time goes negative; Update then does nothing for the rest of this
    /// screen's life.
    /// </summary>
    private bool shouldStopUpdating;
    /// <summary>
    /// Time read on the previous frame; it is compared with the current reading so the labels
    /// change only when the countdown ticks.
    /// </summary>
    private TimeSpan previousTime = TimeSpan.Zero;


	protected override void Start()
	{
		base.Start();

	    var time = BundlePackageManager.GetTimeDifferentFromStartTime(BundleEventData.BundleType.StarterPack);

	    // An already expired offer shows zeros and never starts per-frame updates.
	    if (time.CompareTo(TimeSpan.Zero) < 0)
	    {
	        shouldStopUpdating = true;
            updateCountDownTimer(TimeSpan.Zero);
	    }
        else
        {
            updateCountDownTimer(time);
        }

    }

    private void Update()
    {
        if (!shouldStopUpdating)
        {
            updateCountDownTimer();
        }
	}


    private void updateCountDownTimer(TimeSpan time)
    {
        setCountDownTimerText(time.Hours, time.Minutes, time.Seconds);   
    }
    private void updateCountDownTimer()
    {

        // For example, 0:10:05 followed by 0:10:04 rewrites the labels, while repeated readings
        // within the same second leave them as they are.
        var time = BundlePackageManager.GetTimeDifferentFromStartTime(BundleEventData.BundleType.StarterPack);

        //update countdown timer
        if (time.Seconds < previousTime.Seconds || time.Minutes < previousTime.Minutes)
        {
            setCountDownTimerText(time.Hours, time.Minutes, time.Seconds);
        }





        if (time.CompareTo(TimeSpan.Zero) < 0)
        {
            shouldStopUpdating = true;

            // Prevents opening a second popup if one is already on screen when the countdown runs
            // out.
            if (!PopupManager.isSpawned<StarterPackPopup>())
            {
                PopupManager.SpawnPopup(PopupType.StarterPackPopup);   
            }
            


        }

        previousTime = time;
    }

    private void setCountDownTimerText(int hours, int minutes, int seconds)
    {

        SetTextField("offerTimerIcon01.txtTimerHours", hours.ToString());
        SetTextField("offerTimerIcon01.txtTimerMinutes", minutes.ToString());
        SetTextField("offerTimerIcon01.txtTimerSeconds", seconds.ToString());
    }

    protected override void handleClick(string buttonName)
	{
	    switch (buttonName)
	        {
            case "buttonInvisible01":
	            PopupManager.SpawnPopup(PopupType.StarterPackPopup);
	            break;
	    }
	}

    
}
