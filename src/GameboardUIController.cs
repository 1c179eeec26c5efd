/*
 * Drives the level's HUD. Each frame it refreshes the moves-left and score text, and it recounts
 * the goal slots only after UpdateObjectivePanelNextFrame has set a flag. The goal panel is built
 * once both SetupGUI has run and the SWF is loaded, whichever of the two comes second. Each slot
 * stores a function that computes what is left of its goal, and slot i shows it in clip
 * goal0(i+1). Collected-item animations ask it for world positions of the score board and of
 * slots.
 */
using System;
using System.Collections.Generic;
using pumpkin.display;
using UnityEngine;

/// <summary>
/// The level's HUD: moves left, score, the goal panel and the pause button. The goal slots follow
/// the briefing's order (blockers, grass, corn, wheat, animals, eggs) and show what is still to
/// do; they update when a collected item has flown in, or when the board has settled.
/// </summary>
public class GameboardUIController : SwfScreen
{
    /// <summary>
    /// World units per SWF pixel of the HUD clip (the stage's y axis points down).
    /// </summary>
    private const float PIXEL_SIZE = 0.01f;
    /// <summary>
    /// Every objective whose name ends with this suffix is a blocker; they all share one slot,
    /// labelled with the first such name minus the suffix.
    /// </summary>
    private const string BROKEN = " broken";
    private const string GRASS = "Grass collected";

    /// <summary>
    /// The goal slots that collected items fly to.
    /// </summary>
    public enum ObjectiveType
    {
        Grass,
        Corn,
        Wheat,
        /// <summary>
        /// Animal1 to Animal4 and Egg1 to Egg4 are reached by adding a goal's list index, so each
        /// group must stay consecutive and in this order.
        /// </summary>
        Animal1,
        Animal2,
        Animal3,
        Animal4,
        Egg1,
        Egg2,
        Egg3,
        Egg4
    }

    private FarmGameScene scene;
    private bool isSetUp;
    /// <summary>
    /// Set by UpdateObjectivePanelNextFrame and consumed in Update, so several requests within one
    /// frame cause one recount.
    /// </summary>
    private bool refreshObjectives;
    private bool pauseEnabled = true;
    /// <summary>
    /// Only slots that have an ObjectiveType are mapped; the blocker slot is not.
    /// </summary>
    private Dictionary<ObjectiveType, MovieClip> objectiveSlots = new Dictionary<ObjectiveType, MovieClip>();
    /// <summary>
    /// One function per slot, in panel order; its position decides which goal0N clip shows the
    /// count.
    /// </summary>
    private List<Func<int>> slotsLeft = new List<Func<int>>();

    public bool PauseButtonEnabled
    {
        set
        {
            pauseEnabled = value;
            // Before the SWF is loaded there is no button yet; Start applies the stored value
            // then.
            if (IsLoaded)
            {
                showPauseButton();
            }
        }
    }

    protected override void Start()
    {
        base.Start();
        showPauseButton();
        // If SetupGUI ran before loading finished, the panel is built here instead.
        if (isSetUp)
        {
            buildObjectivePanel();
        }
    }

    /// <summary>
    /// Sets the HUD up for the level being played.
    /// </summary>
    public void SetupGUI()
    {
        scene = FindObjectOfType<FarmGameScene>();
        // Removing first keeps the handler registered once if SetupGUI is called again.
        scene.BeginWaitForUserAction -= UpdateObjectivePanelNextFrame;
        scene.BeginWaitForUserAction += UpdateObjectivePanelNextFrame;

        TransformTopUI topUI = FindObjectOfType<TransformTopUI>();
        if (topUI != null)
        {
            topUI.SetTopUITransform();
        }

        isSetUp = true;
        if (IsLoaded)
        {
            buildObjectivePanel();
        }
    }

    void Update()
    {
        // The scene is only known after SetupGUI, and the text fields only after loading.
        if (!isSetUp || !IsLoaded)
        {
            return;
        }

        SetTextField("movesBoard01.txtMoves", scene.GetMovesLeft().ToString(), null);
        SetTextField("scoreBoard01.txtScore", scene.CalculateScore().ToString(), null);
        if (refreshObjectives)
        {
            // Cleared before the recount, so a request made during it is kept for the next frame.
            refreshObjectives = false;
            updateObjectiveCounts();
        }
    }

    public Vector3 GetScoreBoardPosition()
    {
        return worldPosition(GetMovieClip("scoreBoard01"));
    }

    public Vector3 GetObjectivePosition(ObjectiveType objectiveType)
    {
        MovieClip slot;
        if (!objectiveSlots.TryGetValue(objectiveType, out slot))
        {
            // A goal type with no slot in this level uses the whole panel's position.
            slot = GetMovieClip("objectivePanel01");
        }
        return worldPosition(slot);
    }

    public ObjectiveType GetCollectionType(FarmGameScene.CollectionData collection)
    {
        if (collection is FarmGameScene.EggcellentCollectionData)
        {
            // The goal's index in its list picks the slot, e.g. the second egg goal gives Egg2.
            return ObjectiveType.Egg1 + scene.farmLevelData.collectEggcellentObjectives.IndexOf((FarmGameScene.EggcellentCollectionData)collection);
        }
        return ObjectiveType.Animal1 + scene.farmLevelData.collectAnimalObjectives.IndexOf((FarmGameScene.AnimalCollectionData)collection);
    }

    public void ResetObjectiveUI()
    {
        // Counted at the next frame, from the board the restart rebuilds.
        UpdateObjectivePanelNextFrame();
    }

    public void UpdateObjectivePanelNextFrame()
    {
        refreshObjectives = true;
    }

    protected override void handleClick(string buttonName)
    {
        // Ignored while any popup is open, so the pause menu cannot be stacked on one.
        if (buttonName == "buttonPause01" && !PopupManager.PopupsArePresent)
        {
            PauseMenuPopup.PauseParams pauseParams = new PauseMenuPopup.PauseParams();
            pauseParams.LevelNumber = LevelDataManager.GetSelectedLevelData().id;
            pauseParams.MovesUsed = scene.getMoveused();
            pauseParams.MovesConstraint = scene.getMovesConstraint();
            PopupManager.SpawnPopup(PopupType.PauseMenuPopup, pauseParams);
        }
    }

    private void showPauseButton()
    {
        if (pauseEnabled)
        {
            GetButton("buttonPause01").Enable();
        }
        else
        {
            GetButton("buttonPause01").Disable();
        }
    }

    /// <summary>
    /// Lays the goal slots out from the level's goals and shows their counts.
    /// </summary>
    private void buildObjectivePanel()
    {
        MovieClip panel = GetMovieClip("objectivePanel01");
        FarmGameScene.FarmLevelData farm = scene.farmLevelData;
        List<GameScene.ObjectiveData> stats = new List<GameScene.ObjectiveData>();
        scene.FillObjectivesStats(stats);
        objectiveSlots.Clear();
        slotsLeft.Clear();

        // Blockers are checked first, so they take slot goal01 when present.
        GameScene.ObjectiveData firstBlocker = stats.Find(s => s.sName.EndsWith(BROKEN));
        if (firstBlocker != null)
        {
            // The sum counts every blocker objective, not only the one that names the slot.
            addSlot(panel, firstBlocker.sName.Substring(0, firstBlocker.sName.Length - BROKEN.Length), null, () => left(s => s.sName.EndsWith(BROKEN)));
        }
        if (stats.Exists(s => s.sName == GRASS))
        {
            addSlot(panel, "Grass", ObjectiveType.Grass, () => left(s => s.sName == GRASS));
        }
        if (farm.collectCornObjective > 0)
        {
            addSlot(panel, "Corn", ObjectiveType.Corn, () => farm.collectCornObjective - scene.CountCollectedCorn());
        }
        if (farm.collectWheatObjective > 0)
        {
            addSlot(panel, "Wheat", ObjectiveType.Wheat, () => farm.collectWheatObjective - scene.CountCollectedWheat());
        }
        for (int i = 0; i < farm.collectAnimalObjectives.Count; i++)
        {
            FarmGameScene.AnimalCollectionData animal = farm.collectAnimalObjectives[i];
            // animal is declared inside the loop, so each closure reads its own goal's counts.
            addSlot(panel, animal.Name + "_Level" + animal.Level, ObjectiveType.Animal1 + i, () => animal.Required - animal.Collected);
        }
        for (int i = 0; i < farm.collectEggcellentObjectives.Count; i++)
        {
            FarmGameScene.EggcellentCollectionData egg = farm.collectEggcellentObjectives[i];
            addSlot(panel, egg.Name + "_Egg_Level" + egg.EggcellentCount, ObjectiveType.Egg1 + i, () => egg.Required - egg.Collected);
        }

        GameScene.ObjectiveData score = stats.Find(s => s.sName == "Score");
        if (score != null)
        {
            panel.gotoAndStop("goalWithSlotsScore");
            SetTextField("objectivePanel01.textScoreHolder.txtScore", score.iRequired.ToString(), null);
        }
        else
        {
            // The frame is chosen by slot count, e.g. three slots go to "goalWithSlots3"; a score
            // goal uses its own frame instead.
            panel.gotoAndStop("goalWithSlots" + slotsLeft.Count);
        }
        updateObjectiveCounts();
    }

    private void addSlot(MovieClip panel, string frameLabel, ObjectiveType? objectiveType, Func<int> objectiveLeft)
    {
        // Slots fill in order: the first added uses goal01, the third goal03.
        MovieClip slot = panel.getChildByName("goal0" + (slotsLeft.Count + 1)) as MovieClip;
        slot.gotoAndStop(frameLabel);
        if (objectiveType.HasValue)
        {
            objectiveSlots[objectiveType.Value] = slot;
        }
        slotsLeft.Add(objectiveLeft);
    }

    /// <summary>
    /// What is left of the level's objectives whose names match (from the scene's objective stats).
    /// </summary>
    private int left(Predicate<GameScene.ObjectiveData> match)
    {
        // Stats are fetched anew on every call, so counts follow the scene's current state.
        List<GameScene.ObjectiveData> stats = new List<GameScene.ObjectiveData>();
        scene.FillObjectivesStats(stats);
        int total = 0;
        foreach (GameScene.ObjectiveData objective in stats.FindAll(match))
        {
            // Each objective is clamped separately, so one with required 5 and collected 7 adds 0
            // instead of taking 2 off another.
            total += Math.Max(0, objective.iRequired - objective.iCollected);
        }
        return total;
    }

    /// <summary>
    /// Shows in each goal slot how much of it is left.
    /// </summary>
    private void updateObjectiveCounts()
    {
        for (int i = 0; i < slotsLeft.Count; i++)
        {
            // Clamped so a goal collected beyond its target shows 0, not a negative number.
            SetTextField("objectivePanel01.goal0" + (i + 1) + ".txtCount", Math.Max(0, slotsLeft[i]()).ToString(), null);
        }
    }

    private Vector3 worldPosition(DisplayObject clip)
    {
        // Maps the clip's origin through its full display matrix to a point on the stage.
        Vector2 stagePoint = clip.getFullMatrix().transformPoint(Vector2.zero);
        // The stage point (200, 150) becomes the local point (2, -1.5, 0), then goes through this
        // object's transform into world space.
        return transform.TransformPoint(new Vector3(stagePoint.x * PIXEL_SIZE, -stagePoint.y * PIXEL_SIZE, 0f));
    }
}
