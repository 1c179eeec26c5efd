/*
 * Shows the in-level pause menu from a PauseParams value passed as the popup parameter. Levels
 * below 3 lose the exit button. The music and sound toggles mirror and set the sound manager's
 * mute flags. Exit opens BackConfirmPopup with a copy of the level, moves used, and moves limit.
 */
using UnityEngine;
using pumpkin.display;

public class PauseMenuPopup : SwfPopup
{
    public struct PauseParams
    {
        public int LevelNumber;
        public int MovesUsed;
        public int MovesConstraint;
    }

    private PauseParams pauseParams;

    protected override void Start()
    {
        // Read before base.Start; param must be a boxed PauseParams, and unboxing null or another
        // type throws.
        pauseParams = (PauseParams)param;
        base.Start();

        // Level 1 or 2 hides and disables the exit button; level 3 and up keep it.
        if (pauseParams.LevelNumber < 3)
        {
            SWFButton exitButton = GetButton("buttonExitToMap01");
            exitButton.visible = false;
            exitButton.Disable();
        }

        // A toggled-on button here means muted.
        GetButton("buttonMusic01").IsToggleButton = FarmSoundManager.Instance.IsBGMuted;
        GetButton("buttonSound01").IsToggleButton = FarmSoundManager.Instance.IsSFXMuted;
    }

    protected override void handleClick(string buttonName)
    {
        switch (buttonName)
        {
            case "buttonPlayAll01":
                closeSelf("transitionOut");
                break;
            case "buttonExitToMap01":
                var args = new BackConfirmPopup.BackParams();
                args.LevelNumber = pauseParams.LevelNumber;
                args.MovesConstraint = pauseParams.MovesConstraint;
                args.MovesUsed = pauseParams.MovesUsed;
                PopupManager.SpawnPopup(PopupType.BackConfirmPopup, args);
                break;
            case "buttonMusic01":
                // The flag is flipped first and then written to the sound manager, so the button
                // state and mute state stay in step.
                GetButton("buttonMusic01").IsToggleButton = !GetButton("buttonMusic01").IsToggleButton;
                FarmSoundManager.Instance.IsBGMuted = GetButton("buttonMusic01").IsToggleButton;

                break;
            case "buttonSound01":
                GetButton("buttonSound01").IsToggleButton = !GetButton("buttonSound01").IsToggleButton;
                FarmSoundManager.Instance.IsSFXMuted = GetButton("buttonSound01").IsToggleButton;
                break;
            default:
                break;
        }
    }
}
