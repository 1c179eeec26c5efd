/*
 * Mirrors the active PUB on the PUB center button and opens the PUB center popup on click. Start
 * must locate the pubDisplay01 clip before the first UpdatePUBDisplay call. UpdatePUBDisplay sets
 * that clip's frame from the active PUB's label, or to the disabled frame when no PUB is active.
 */
using pumpkin.display;

public class PUBCenterButton : SwfScreen
{
    MovieClip pubMc;
    /// <summary>
    /// activePUB is fetched again on every UpdatePUBDisplay call, including each call made by a
    /// PUBUnlocked event.
    /// </summary>
    PUB activePUB;

    protected override void Start()
    {
        base.Start();

        setupPUBmovieClip();
        UpdatePUBDisplay();
        // Subscribes so the icon refreshes whenever a new one is unlocked; OnDestroy unsubscribes.
        FarmCubes.getInstance().PubCenterController.PUBUnlocked += UpdatePUBDisplay;
    }

    void OnDestroy()
    {
        FarmCubes.getInstance().PubCenterController.PUBUnlocked -= UpdatePUBDisplay;
    }

    void setupPUBmovieClip()
    {
        MovieClip buttonMc = GetMovieClip("buttonPubCenter01");
        pubMc = buttonMc.getChildByName("pubDisplay01") as MovieClip;
    }

    public void UpdatePUBDisplay()
    {
        activePUB = FarmCubes.getInstance().PubCenterController.GetActivePUB();

        if (activePUB == null)
        {
            pubMc.gotoAndStop("disabled");
        }
        else
        {
            pubMc.gotoAndStop(activePUB.GetFrameLabel());
        }

    }

    protected override void handleClick(string buttonName)
    {
        switch (buttonName)
        {
            case "buttonPubCenter01":

                // Listeners get the press event before the popup is spawned.
                PlayMakerEventBridge.DispatchEvent(PlayMakerExternalEvent.PRESS_PUB_CENTER_BUTTON);

                PopupManager.SpawnPopup(PopupType.PUBCenterPopup);

                break;

        }
    }
}
