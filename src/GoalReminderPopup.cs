/*
 * Shows one level's goals as a fly-in panel. Start reads the level number from param, fills goal
 * slots from the level data, picks a panel frame by goal count and then writes the level and score
 * text; setObjective must run first because it loads levelData and sets hasScoreObjective. A click
 * counts only together with the end of the fly-in, after which Update plays the fly-out, and the
 * popup closes once IsPlaying reports false.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.events;

public class GoalReminderPopup : SwfPopup
{
	/// <summary>
	/// Kept as the text from param; it is parsed for the level lookup and shown as is in the panel.
	/// </summary>
	private string  levelNumber;
	private bool hasScoreObjective = false;
	private FCLevelData levelData;
	private MovieClip movieClip;
	/// <summary>
	/// Set by a click at any time, so a click during the fly-in is remembered until the fly-in
	/// completes.
	/// </summary>
	private bool clicked;
	private bool flyInComplete;
	
	private void Awake()
	{
		// Listeners are attached in Awake, before Start runs.
		movieClip = GetComponent<InteractiveUIMovieClipBehaviour>().movieClip;
		movieClip.addEventListener(pumpkin.events.MouseEvent.CLICK, handleReminderClicked);
		movieClip.addEventListener("flyInComplete", handleFlyInComplete);
	}
	
	protected void setLevelNumberTextField(string text)
	{
		SetTextField("goalReminderPanel.levelTextHolder.txtLevelNumber", text,"Shadow");
	}

	private void handleReminderClicked(CEvent e)
	{
		clicked = true;
	}
	
	private void handleFlyInComplete(CEvent e)
	{
		flyInComplete = true;
	}
	 
	
	private void setScoreObjectiveText (int score)
	{
		SetTextField("goalReminderPanel.textScoreHolder.txtScore", score.ToString(), null);	
	}
	
	private void setDisplayingTextInPanel(string levelNumber, bool scoreObjective)
	{
		setLevelNumberTextField("Level " + levelNumber);
		if (scoreObjective) {
			setScoreObjectiveText(getScoreObjective());	
		}
	}
	
	private int getScoreObjective()
	{
		return levelData.scoreObjective;
	}
	
	private void selectFrameToPlayByFrameLabel(MovieClip movieClip, string frameLabel, int slotNumber)
	{
		// Slot clips are named "goal0" plus the slot number, so slot 3 is "goal03".
		MovieClip binClip = movieClip.getChildByName("goal0" + slotNumber) as MovieClip;
		 
		binClip.gotoAndStop(binClip.getFrameLabel(frameLabel));
	}
	
	private void selectFramToPlayByFrameLabel (MovieClip movieClip, string collectionName, int slotNumber, int count)
	{
		// count is the position in the chosen list and offsets the slot. Example: slotNumber 2 and
		// count 1 use "goal03", with a label such as Name + "_Level" + Level; any other
		// collectionName changes nothing.
		MovieClip binClip = movieClip.getChildByName("goal0" + (count + slotNumber)) as MovieClip;
		if (collectionName == "collectEggcellentObjectives") {
			binClip.gotoAndStop(binClip.getFrameLabel(levelData.collectEggcellentObjectives[count].Name + "_Egg_Level"+ levelData.collectEggcellentObjectives[count].EggcellentCount));
		} else if (collectionName == "collectAnimalObjectives") {
			binClip.gotoAndStop(binClip.getFrameLabel(levelData.collectAnimalObjectives[count].Name + "_Level" + levelData.collectAnimalObjectives[count].Level));
		}
			
	}
	
	private void setObjective(int levelNumber)
	{
		// Goals fill slots in a fixed order: obstacles, tile, corn, wheat, animals, then eggs.
		// sumOfTarget counts goals to pick the "goalWithSlots" frame. Example: one obstacle, corn
		// and two animals fill slots 1 to 4 and give "goalWithSlots4".
		int obstacle = 0;
		int obstacleGoalCount = 0;
		int slotNumber = 1;
		int sumOfTarget = 0;
		
		levelData = LevelDataManager.GetLevelDataById(levelNumber);
		MovieClip mainPanel = GetMovieClip("goalReminderPanel");
		
		if (levelData.scoreObjective != 0) {
			hasScoreObjective = true;
		}
		
		for (int i = 0; levelData.breakObstaclesObjectives != null && i < levelData.breakObstaclesObjectives.Length; i++) {
			obstacle = levelData.breakObstaclesObjectives[i];
			if (obstacle != 0) {
				obstacleGoalCount++;
			}
		}
		
		// Every required obstacle goes to the one first slot; each call replaces the frame, so the
		// last required obstacle decides what is shown.
		if (levelData.breakObstaclesObjectives != null && levelData.breakObstaclesObjectives.Length != 0 && obstacleGoalCount != 0) {

			int whatObstacle = 0;
			// A nonzero entry at position i of breakObstaclesObjectives selects the label at the
			// same position i here.
			string[] BKLabels = {"HeavyBlocker_hp1", "HeavyBlocker_hp2", "HeavyBlocker_hp3", "HeavyCage_hp1", "HeavyCage_hp2", "Mud",
			"StandardBlocker_A_hp1", "StandardBlocker_A_hp2", "StandardBlocker_A_hp3", "StandardBlocker_A_hp4", "StandardBlocker_A_hp5", "StandardBlocker_A_hp6", "MovingBlocker"};

			MovieClip binChild = mainPanel.getChildByName("goal0" + slotNumber) as MovieClip;
		
			for (int i = 0; i < levelData.breakObstaclesObjectives.Length; i++) {		
				whatObstacle = levelData.breakObstaclesObjectives[i];
				if (whatObstacle != 0)
					binChild.gotoAndStop(binChild.getFrameLabel(BKLabels[i]));
			}
		
			sumOfTarget++;
			slotNumber++;
		
		}
		
		if (levelData.collectObjectiveTile != 0) {
			sumOfTarget++;
			
			selectFrameToPlayByFrameLabel(mainPanel, "Grass", slotNumber);
			slotNumber++;
		}

		if (levelData.collectCornObjective != 0) {
			sumOfTarget++;
			selectFrameToPlayByFrameLabel(mainPanel, "Corn", slotNumber);
			slotNumber++;
		}
		
		if (levelData.collectWheatObjective != 0) {
			sumOfTarget++;
			selectFrameToPlayByFrameLabel(mainPanel, "Wheat", slotNumber);
			slotNumber++;
		}
		
		if (levelData.collectAnimalObjectives != null && levelData.collectAnimalObjectives.Count != 0) {
			int tempSlot = 0;
			for (int i = 0; i < levelData.collectAnimalObjectives.Count; i++) {
				 selectFramToPlayByFrameLabel(mainPanel, "collectAnimalObjectives", slotNumber,i);
				 	
				tempSlot++;

			}
			// Each animal goal takes its own slot, so both the count and slotNumber grow by the
			// list length.
			sumOfTarget += levelData.collectAnimalObjectives.Count;
			slotNumber += tempSlot;
		}

		if (levelData.collectEggcellentObjectives != null && levelData.collectEggcellentObjectives.Count != 0) {
			for (int i = 0; i < levelData.collectEggcellentObjectives.Count; i++) {
				selectFramToPlayByFrameLabel(mainPanel, "collectEggcellentObjectives", slotNumber, i);
			}
			sumOfTarget += levelData.collectEggcellentObjectives.Count;
			// Each egg goal is placed at slotNumber + i and counted in sumOfTarget, while
			// slotNumber grows by one; nothing after this reads slotNumber.
			slotNumber += 1;
		}
			
	
		if (hasScoreObjective) {
			// A score goal uses one fixed frame whatever the slot count, and plays it instead of
			// stopping on it.
			mainPanel.gotoAndPlay("goalWithSlotsScore");
		} else {
			mainPanel.gotoAndStop(mainPanel.getFrameLabel("goalWithSlots" + sumOfTarget));
		}
		
	}
	
	protected override void Start()
	{
		base.Start();
		// param must read as an integer, or int.Parse throws.
		levelNumber = param.ToString();
		setObjective(int.Parse(levelNumber));
		setDisplayingTextInPanel(levelNumber, hasScoreObjective);
		
		AddListenerToMainMovieClip("STFlyIn", onSTFlyIn);
		AddListenerToMainMovieClip("STFlyOut", onSTFlyOut);
		
	}
	
	void onSTFlyIn (CEvent e)
	{
        // Sounds are chosen by the hash code of their name string.
        FarmSoundManager.Instance.Play("FCSidePanelIn".GetHashCode());
    }

    void onSTFlyOut(CEvent e)
    {
        FarmSoundManager.Instance.Play("FCSidePanelOut".GetHashCode());
    }
	
	protected override void Update ()
	{
		
		base.Update ();
		
		if(!IsPlaying())
			closeSelf("transitionOut", null);
		
		if(clicked && flyInComplete)
		{
			// Both flags are cleared so the fly-out starts once per click after the fly-in.
			movieClip.gotoAndPlay("flyOut");
			clicked = false;
			flyInComplete = false;
		}
	}
}
