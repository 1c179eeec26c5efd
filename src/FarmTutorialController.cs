using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a level's tutorial steps one after the other. The first segment in TutorialSegments is the
/// current step; it ends by its completion type (button pressed, move made, booster activated or
/// booster used), then bows out and the next one comes in.
/// </summary>
public class FarmTutorialController
{
    public List<TutorialSegment> TutorialSegments;

    private FarmTutorialData data;
    private FarmGameScene scene;
    private Transform narrator;
    private int stepNumber;
    private bool moveDone;
    private bool pubActivated;
    private bool pubUsed;

    public FarmTutorialController(FarmTutorialData data)
    {
        this.data = data;
    }

    private string location
    {
        get { return "Level" + LevelDataManager.GetSelectedLevelData().id; }
    }

    private TutorialSegment current
    {
        get { return TutorialSegments[0]; }
    }

    /// <summary>
    /// A level's tutorial runs while the level is new, as processLevelComplete counts it: the last
    /// unlocked one. Once it is passed, its tutorial does not run again.
    /// </summary>
    public bool CanShowTutorial()
    {
        if (data == null || data.segmentPrefabs == null
            || UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false) != LevelDataManager.GetSelectedLevelData().id)
        {
            return false;
        }
        return TutorialSegments == null ? data.segmentPrefabs.Length > 0 : TutorialSegments.Count > 0;
    }

    public bool HaveTutorialSegments()
    {
        return TutorialSegments != null && TutorialSegments.Count > 0;
    }

    public void SpawnNarrator()
    {
        if (!string.IsNullOrEmpty(data.narratorPrefab))
        {
            narrator = (UnityEngine.Object.Instantiate(Resources.Load(data.narratorPrefab)) as GameObject).transform;
        }
    }

    /// <summary>
    /// Creates every step, each under the HUD or the board as it asks, and starts the first.
    /// </summary>
    public void SpawnAllSegments(Transform topGuiParent, Transform boardParent)
    {
        scene = UnityEngine.Object.FindObjectOfType<FarmGameScene>();
        scene.ActivePUB.PUBStateChanged += handlePUBStateChanged;

        TutorialSegments = new List<TutorialSegment>();
        foreach (string path in data.segmentPrefabs)
        {
            GameObject segmentObject = UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject;
            TutorialSegment segment = segmentObject.GetComponent<TutorialSegment>();
            segmentObject.transform.SetParent(segment.SegmentScalingParent == TutorialSegment.ScalingParent.TOP_GUI ? topGuiParent : boardParent, false);
            segmentObject.SetActive(false);
            TutorialSegments.Add(segment);
        }

        stepNumber = 0;
        activateCurrent();
    }

    public bool IsReadyToAdvance()
    {
        if (!HaveTutorialSegments() || current.IsDismissing)
        {
            return false;
        }

        switch (current.SegmentCompletionType)
        {
            case TutorialSegment.CompletionType.BUTTON:
                return current.SpeechBubble.buttonPressed;
            case TutorialSegment.CompletionType.MOVE:
                return moveDone;
            case TutorialSegment.CompletionType.ACTIVATE_PUB:
                return pubActivated;
            default:
                return pubUsed;
        }
    }

    /// <summary>
    /// Ends the current step: the hand and the bubble leave, then the step is removed and the next
    /// one starts, or the tutorial is reported complete after the last.
    /// </summary>
    public void AdvanceTutorial()
    {
        TutorialSegment segment = current;
        segment.IsDismissing = true;
        segment.Mask.readyForInput = false;
        if (segment.Mask.validCoords.Count > 0)
        {
            segment.TransitionFingerOut();
        }
        FarmCubeAnalytics.getInstance().TutorialStepPassed(location, stepNumber.ToString(), segment.ElapsedSeconds());

        segment.SpeechBubble.ScaleOut(() =>
        {
            TutorialSegments.Remove(segment);
            UnityEngine.Object.Destroy(segment.gameObject);
            if (TutorialSegments.Count > 0)
            {
                activateCurrent();
            }
            else
            {
                scene.ActivePUB.PUBStateChanged -= handlePUBStateChanged;
                if (narrator != null)
                {
                    UnityEngine.Object.Destroy(narrator.gameObject);
                }
                FarmCubeAnalytics.getInstance().TutorialComplete(LevelDataManager.GetSelectedLevelData().id);
            }
        });
    }

    /// <summary>
    /// While a move step waits, the hand steps aside as long as the player touches the board.
    /// </summary>
    public void ProcessTutorialInput()
    {
        if (!HaveTutorialSegments() || current.IsDismissing || current.SegmentCompletionType != TutorialSegment.CompletionType.MOVE
            || current.Mask.validCoords.Count < 2 || !current.Mask.readyForInput)
        {
            return;
        }

        if (M3InputManager.GetInstance().GetInputPressed())
        {
            current.TransitionFingerOut();
        }
        else if (M3InputManager.GetInstance().GetInputReleased())
        {
            current.TransitionFingerIn();
        }
    }

    /// <summary>
    /// True for a press on the board that the current step does not allow: any press while a
    /// button or booster-activation step is up, and a press off the marked tiles in a move step.
    /// </summary>
    public bool ShouldIgnoreInput(Vector2 boardPosition)
    {
        if (!HaveTutorialSegments() || current.IsDismissing || !M3InputManager.GetInstance().GetInputPressed())
        {
            return false;
        }

        switch (current.SegmentCompletionType)
        {
            case TutorialSegment.CompletionType.BUTTON:
            case TutorialSegment.CompletionType.ACTIVATE_PUB:
                return true;
            case TutorialSegment.CompletionType.MOVE:
                return !IsValid(floor(boardPosition));
            default:
                return false;
        }
    }

    /// <summary>
    /// True while a move step's swipe is held off the marked tiles, so the swipe waits for them.
    /// </summary>
    public bool IsWaitingForValidInput(Vector2 boardPosition)
    {
        if (!HaveTutorialSegments() || current.SegmentCompletionType != TutorialSegment.CompletionType.MOVE
            || !M3InputManager.GetInstance().GetInputHold())
        {
            return false;
        }
        return !IsValid(floor(boardPosition));
    }

    public bool IsValid(Vector2 tile)
    {
        return current.IsValid(tile);
    }

    /// <summary>
    /// Called when the player swaps: a move step counts as done.
    /// </summary>
    public void DismissTutorial(Action onDone)
    {
        if (HaveTutorialSegments() && current.SegmentCompletionType == TutorialSegment.CompletionType.MOVE && !current.IsDismissing)
        {
            moveDone = true;
            current.Mask.readyForInput = false;
        }

        if (onDone != null)
        {
            onDone();
        }
    }

    public void Pause()
    {
        current.Pause();
    }

    public void UnPause()
    {
        current.UnPause();
    }

    private void activateCurrent()
    {
        TutorialSegment segment = current;
        stepNumber++;
        moveDone = pubActivated = pubUsed = false;

        segment.Activate();
        if (narrator != null && segment.NarratorPosition != null)
        {
            narrator.position = segment.NarratorPosition.transform.position;
        }
        segment.SpeechBubble.ScaleIn();
        segment.StartTimer();
        FarmCubeAnalytics.getInstance().TutorialStep(location, stepNumber.ToString(), segment.SegmentCompletionType.ToString());

        segment.ExecuteTransitionMethods(() =>
        {
            segment.ActivateMisc();
            if (segment.Mask.validCoords.Count > 1)
            {
                segment.TransitionFingerIn();
            }
            segment.Mask.readyForInput = true;
        });
    }

    private void handlePUBStateChanged(GamePUB.GamePUBState state)
    {
        if (state == GamePUB.GamePUBState.WaitForTargetPick || state == GamePUB.GamePUBState.WaitForApply)
        {
            pubActivated = true;
        }
        else if (state == GamePUB.GamePUBState.PUBApplied)
        {
            pubUsed = true;
        }
    }

    private static Vector2 floor(Vector2 position)
    {
        return new Vector2((float)Math.Floor(position.x), (float)Math.Floor(position.y));
    }
}
