using System;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// The booster's place on the level HUD: its charge meter and its button. A tap on a charged
/// booster activates it (and applies one that needs no target, if a tile qualifies, else leaves it
/// ready); while it waits for a target the valid tiles are highlighted and a second tap cancels.
/// When the booster starts working, the character's animation runs and signals the booster's
/// effects through the Messenger.
/// </summary>
public class PUBUIController : SwfScreen
{
    /// <summary>
    /// Raised when the level restarts, so the avatar shows the active booster again.
    /// </summary>
    public event Action RestartPUBUI;

    private const float FIRST_ANIMATION_SECONDS = 1f;
    private const float ABILITY_ANIMATION_SECONDS = 1f;

    private FarmGameScene scene;
    private GamePUB gamePUB;
    private bool highlighting;

    protected override void Start()
    {
        base.Start();
        scene = FindObjectOfType<FarmGameScene>();
        gamePUB = scene.ActivePUB;
        gamePUB.ChargeChanged += showCharge;
        gamePUB.PUBStateChanged += handlePUBStateChanged;
        gamePUB.EnablePUBUIInput += enableInput;
        scene.RestartLevel += handleRestartLevel;
        showCharge(0f);
    }

    protected override void handleClick(string buttonName)
    {
        if (buttonName != "buttonPUB01" || gamePUB.ActivePUB == null)
        {
            return;
        }

        if (gamePUB.PUBState == GamePUB.GamePUBState.WaitForTargetPick)
        {
            gamePUB.CancelActivatePUB();
        }
        else if (gamePUB.CanActivatePUB() && (gamePUB.IsTargetRequired() || scene.GameBoard.AllTilesByRow().Any(t => gamePUB.ValidateTile(t))))
        {
            FarmSoundManager.Instance.Play((gamePUB.ActivePUB.AudioPrefix + "Activate").GetHashCode());
            gamePUB.ActivatePUB();
            if (!gamePUB.IsTargetRequired())
            {
                gamePUB.ApplyPUB();
            }
        }
    }

    private void handleRestartLevel()
    {
        showCharge(0f);
        if (RestartPUBUI != null)
        {
            RestartPUBUI();
        }
    }

    /// <summary>
    /// The meter clip runs over its frames from empty (first) to full (last).
    /// </summary>
    private void showCharge(float charge)
    {
        pumpkin.display.MovieClip meter = GetMovieClip("pubMeter01");
        meter.gotoAndStop(1 + (int)Math.Round(charge / 100f * (meter.totalFrames - 1)));
    }

    private void handlePUBStateChanged(GamePUB.GamePUBState state)
    {
        if (state == GamePUB.GamePUBState.WaitForTargetPick && !highlighting)
        {
            highlighting = true;
            scene.SetTilesForHighlighting(true, gamePUB.ValidateTile);
            SetTextField("txtActivation", gamePUB.GetActivationText(), null);
        }
        else if (state != GamePUB.GamePUBState.WaitForTargetPick && highlighting)
        {
            highlighting = false;
            scene.SetTilesForHighlighting(false);
            SetTextField("txtActivation", string.Empty, null);
        }

        if (state == GamePUB.GamePUBState.PUBAnimationStartSync)
        {
            StartCoroutine(playAbility());
        }
    }

    /// <summary>
    /// The character acts out the booster: first its opening, then the ability itself.
    /// </summary>
    private IEnumerator playAbility()
    {
        Animator animator = GetComponentInChildren<Animator>();
        if (animator != null)
        {
            animator.SetTrigger("Activate");
        }
        yield return new WaitForSeconds(FIRST_ANIMATION_SECONDS);
        Messenger.Invoke("PUBFirstAnimComplete");
        yield return new WaitForSeconds(ABILITY_ANIMATION_SECONDS);
        Messenger.Invoke("PUBAbilityComplete");
    }
}
