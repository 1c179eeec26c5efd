/*
 * Shows the StarterPack offer's remaining time on a button and counts it down each frame until the
 * time turns negative, then freezes at zero. Clicking the button records analytics and opens the
 * offer popup. After the countdown stops, the popup opens with OnClose, so its closing reaches
 * LastChance subscribers.
 */
using System;
using System.Collections.Generic;

public class StarterPackBundleButton: SwfScreen
{
    public event Action<SwfPopup, Dictionary<string, string>> LastChance;

    TimeSpan previousTime = TimeSpan.Zero;
    bool shouldStopUpdating;
    UserItemController userItemController;
    
    protected override void Start()
    {
        base.Start();
        userItemController = UserItemHandler.GetInstance().Controller;
        
        TimeSpan timeDifferent = BundlePackageManager.GetTimeDifferentFromStartTime(BundleEventData.BundleType.StarterPack);
        // An already expired offer shows zeros and never counts down; a never-started offer reads
        // as zero, not negative, so Update still runs.
        if (timeDifferent.CompareTo(TimeSpan.Zero) < 0)
        {
            shouldStopUpdating = true;
            updateCountDownTimer(TimeSpan.Zero);
        }
        else
        {
            updateCountDownTimer(timeDifferent);
        }
    }

    void Update()
    {
        if (!shouldStopUpdating)
        {
            updateCountDownTimer();
        }
    }

    void updateCountDownTimer(TimeSpan time)
    {
        // The total hours are shown, so 1 day 2 hours shows as 26, as the popup does.
        setCountDownTimerText((int)time.TotalHours, time.Minutes, time.Seconds); 
    }
    
    void updateCountDownTimer()
    {
        TimeSpan time = BundlePackageManager.GetTimeDifferentFromStartTime(BundleEventData.BundleType.StarterPack);

        // Redraws only when the seconds or minutes component fell since the last frame, e.g. 05:30
        // to 05:29, or 06:00 to 05:59 where the minutes drop; the first Update compares against
        // zero and skips, since Start already drew.
        if (time.Seconds < previousTime.Seconds || time.Minutes < previousTime.Minutes)
        {
            setCountDownTimerText((int)time.TotalHours, time.Minutes, time.Seconds);
        }

        // When the time turns negative the timer shows zeros and stops, and the popup is spawned
        // once, carrying the last-chance close callback.
        if (time.CompareTo(TimeSpan.Zero) < 0)
        {
            shouldStopUpdating = true;
            updateCountDownTimer(TimeSpan.Zero);

            if (!PopupManager.isSpawned<StarterPackPopup>())
            {
                PopupManager.SpawnPopup(PopupType.StarterPackPopup, null, OnClose);

                FarmCubeAnalytics.getInstance().StarterPackEvents(FarmCubeAnalytics.StaterPackActionType.Instantiate, time, userItemController.Hearts, true);
            }
        }

        previousTime = time;
    }

    void OnClose(SwfPopup popup, Dictionary<string, string> returnData)
    {
        if (LastChance != null)
        {
            LastChance(popup, returnData);
        }
    }

    void setCountDownTimerText(int hours, int minutes, int seconds)
    {
        // "00" pads to two digits, so 5 shows as 05, while 100 or more hours show every digit.
        SetTextField("offerTimerIcon01.txtTimerHours", hours.ToString("00"));
        SetTextField("offerTimerIcon01.txtTimerMinutes", minutes.ToString("00"));
        SetTextField("offerTimerIcon01.txtTimerSeconds", seconds.ToString("00"));
    }

   
    protected override void handleClick(string buttonName)
    {
        TimeSpan time = BundlePackageManager.GetTimeDifferentFromStartTime(BundleEventData.BundleType.StarterPack);
        switch (buttonName)
        {
        case "buttonInvisible01":
            // A click while the popup is up does nothing and records no analytics.
            if (PopupManager.isSpawned<StarterPackPopup>()) {
                return;
            }

            FarmCubeAnalytics.getInstance().StarterPackEvents(FarmCubeAnalytics.StaterPackActionType.Select, time, userItemController.Hearts);
            FarmCubeAnalytics.getInstance().StarterPackEvents(FarmCubeAnalytics.StaterPackActionType.Instantiate, time, userItemController.Hearts);

            // Before expiry the popup opens without a close callback, so LastChance is not raised.
            if (!shouldStopUpdating)
            {
                PopupManager.SpawnPopup(PopupType.StarterPackPopup);
            }
            else
            {
                PopupManager.SpawnPopup(PopupType.StarterPackPopup, null, OnClose);
            }
            break;
        }
    }
}
