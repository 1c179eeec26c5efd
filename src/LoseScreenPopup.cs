/*
 * Shows the level-failed popup. It reads a LoseParams from the popup parameter, looks up the
 * level's data, and fills numbered objective slots in "animationFailObjectives01" only for the
 * objectives whose names appear in the failure list. Failure names are matched by substring, so
 * one name can count toward several checks. When active it switches to lose music and records
 * DID_RESTART as "false"; replay flips it to "true" before closing, while close and Android back
 * also load the previous scene. A FriendSlider built in InitPopup sees every click first and is
 * deactivated alongside the popup.
 */
using UnityEngine;
using System.Collections.Generic;
using pumpkin.events;

public class LoseScreenPopup : SwfPopup{
    
    private int levelId;
    private string levelNumber;
    private FCLevelData levelData;
	private LoseParams loseParameter;
	private List<string> failureObjectiveNames;
	/// <summary>
	/// Indexes into levelData.collectAnimalObjectives whose Name equals a failing "Cube" name;
	/// checkFailureAnimalObjective fills it and the animal slot loop reads it by position.
	/// </summary>
	private List<int> animalIndex;
	private List<string> animalFail;
	/// <summary>
	/// Set only when the level has a score objective and some failure name contains "Score"; it
	/// then selects the objectiveWithScore frame instead of a slot-count frame.
	/// </summary>
	private bool hasScoreObjective = false;
	/// <summary>
	/// Assigned in InitPopup; the deactivate, background and click handlers dereference it.
	/// </summary>
	private FriendSlider friendSlider;
	/// <summary>
	/// Passed in as the popup parameter; InitPopup reads LevelNumber and failureObjectiveNames, and
	/// Score is not read in this class.
	/// </summary>
	public struct LoseParams
	{
		public int LevelNumber;
		public string Score;
		public List<string> failureObjectiveNames;
	}
    public LoseScreenPopup()
        : base()
    {
    
    }
    
    private void setFailReasonTextField(string text)
    {
        this.SetTextField("animationFailObjectives01.textHolderFailReason.txtFailReason", text, "Shadow");
    }

    public override void OnAndroidBack()
    {
        // Same result as the close button.
        closeSelf("transitionOut");
        M3SceneManager.GetInstance().LoadPreviousScene();
    }


    protected override void Start()
    {
        base.Start();
        //Play sound when buttonReplayAll wiggles
        GetMovieClip("buttonReplayAllWiggle01").addEventListener("startWiggle", this.OnButtonWiggle);
    }
    void OnButtonWiggle(CEvent e)
    {
        // The sound is identified by the hash code of its name string.
        FarmSoundManager.Instance.Play("NextButton".GetHashCode());
    }

    public override void DidBecomeActive()
    {
        base.DidBecomeActive();
		
		FarmSoundManager.Instance.stopMusic ();
		FarmSoundManager.Instance.Play ("LoseMusic".GetHashCode());
		
        // Default answer for whoever reads returnData after closing; only the replay button
        // changes it to "true".
        returnData.Add("DID_RESTART", "false");
    }

    public override void DidBecomeDeactive()
    {
		friendSlider.DidBecomeDeactive ();
        base.DidBecomeDeactive();       
    }

    public override void DidMoveToBackground()
    {
        base.DidMoveToBackground();
		friendSlider.DidBecomeDeactive ();
    }
    

    protected override void InitPopup()
    {
		FarmEventCenter.SubmitEvent (FarmEvent.LevelFailed, null);
		// The cast throws unless param holds a LoseParams.
		loseParameter = (LoseParams)param;
        levelId = loseParameter.LevelNumber;
		failureObjectiveNames = loseParameter.failureObjectiveNames;
		levelData = LevelDataManager.GetLevelDataById(levelId);	
		animalIndex = new List<int>();
		animalFail = new List<string>();
		// setObjective and its helpers read levelData, failureObjectiveNames and both animal
		// lists, so these must be set first.
		setObjective();
        setFailReasonTextField("Not done:");

		friendSlider = new FriendSlider(this, GetMovieClip("screenModuleFriendSlider"), levelId);

    }

	private void selectFrameToPlayByFrameLabel(pumpkin.display.MovieClip movieClip, string frameLabel, int slotNumber)
	{
		pumpkin.display.MovieClip slot = (movieClip.getChildByName("objectiveSlot" + slotNumber)) as pumpkin.display.MovieClip;		
		slot.gotoAndStop(slot.getFrameLabel(frameLabel));
	}
		
	/// <summary>
	/// Builds the frame label from the level objective at position count, e.g. Name + "_Level" +
	/// Level for animals; any other collectionName leaves the slot unchanged.
	/// </summary>
	private void selectFrameToPlayByFrameLabel(pumpkin.display.MovieClip movieClip, string collectionName, int slotNumber, int count)
	{
		pumpkin.display.MovieClip slot = (movieClip.getChildByName("objectiveSlot" + slotNumber)) as pumpkin.display.MovieClip;	

		if (collectionName == "collectEggcellentObjectives") {
			slot.gotoAndStop (slot.getFrameLabel (levelData.collectEggcellentObjectives [count].Name + "_Egg_Level" + levelData.collectEggcellentObjectives [count].EggcellentCount));
		} else if (collectionName == "collectAnimalObjectives") {
			slot.gotoAndStop (slot.getFrameLabel (levelData.collectAnimalObjectives[count].Name + "_Level" + levelData.collectAnimalObjectives[count].Level));
		}
	}


	/// <summary>
	/// Slots are numbered from 1 and filled in fixed order: blockers, grass, corn, wheat, animals,
	/// eggs, each only if the level has that objective and it failed. Example: failures
	/// ["Corn","Wheat"] on a level with both put Corn in slot 1 and Wheat in slot 2, and the total
	/// of 2 selects frame "objectiveWithSlots2".
	/// </summary>
	private void setObjective()
	{
 	int blockerObjectiveNum = 0;
	int blockerTotalNum = 0;
	int objectiveSlotNumber = 1;
	int totalObjectiveNumber = 0;
	int failedEggObjectives = 0;
	pumpkin.display.MovieClip movieClip = GetMovieClip("animationFailObjectives01");	

	if (levelData.scoreObjective != 0 && findFailureObjective ("Score") != 0) 
	{
			hasScoreObjective = true;			
	}
					
	//if blocker objective not zero, show one slot to display all blocker icon		
	for (int i = 0; levelData.breakObstaclesObjectives != null && i < levelData.breakObstaclesObjectives.Length; i++) 
	{
		// Counts nonzero entries; all nonzero blockers share a single slot.
		blockerObjectiveNum = levelData.breakObstaclesObjectives[i];
		if (blockerObjectiveNum != 0) {
			blockerTotalNum = blockerTotalNum + 1;
		}		
	}		
		
	if (levelData.breakObstaclesObjectives != null && levelData.breakObstaclesObjectives.Length != 0 && blockerTotalNum !=0 && findFailureObjective("BreakObjective") > 0)
	{
		int breakObstaclesNumber = 0;

		// Indexed in step with breakObstaclesObjectives, so position i of the objective array
		// picks the frame named at position i here.
		string[] blockerNames = {  "HeavyBlocker_hp1","HeavyBlocker_hp2","HeavyBlocker_hp3"
								  ,"HeavyCage_hp1","HeavyCage_hp2"
								  ,"Mud"
								  ,"StandardBlocker_A_hp1","StandardBlocker_A_hp2","StandardBlocker_A_hp3","StandardBlocker_A_hp4","StandardBlocker_A_hp5","StandardBlocker_A_hp6"
								  ,"MovingBlocker"};		        									  
		pumpkin.display.MovieClip slot = (movieClip.getChildByName("objectiveSlot" + objectiveSlotNumber)) as pumpkin.display.MovieClip;

		// Each pass jumps the same slot to another frame, so the slot ends up showing the last
		// required blocker.
		for (int i = 0; i < levelData.breakObstaclesObjectives.Length; i++) {
			breakObstaclesNumber = levelData.breakObstaclesObjectives [i];
			if (breakObstaclesNumber != 0)
				slot.gotoAndStop(slot.getFrameLabel(blockerNames[i]));
		}
		
		    objectiveSlotNumber++; //Increment slot number for next objectives
	}	
		
	if (levelData.collectObjectiveTile != 0 && findFailureObjective("Collect") > 0) 
	{
		selectFrameToPlayByFrameLabel(movieClip, "Grass", objectiveSlotNumber);			
		objectiveSlotNumber++; //Increment slot number for next objectives
	}
	
	if (levelData.collectCornObjective != 0 && findFailureObjective ("Corn") > 0) 
	{
		selectFrameToPlayByFrameLabel(movieClip, "Corn", objectiveSlotNumber);	
		objectiveSlotNumber++; //Increment slot number for next objectives
	}
	
	if (levelData.collectWheatObjective != 0 && findFailureObjective("Wheat") > 0) 
	{
		selectFrameToPlayByFrameLabel(movieClip, "Wheat", objectiveSlotNumber);	
		objectiveSlotNumber++; //Increment slot number for next objectives
	}
			
	if (levelData.collectAnimalObjectives != null && levelData.collectAnimalObjectives.Count != 0 && checkFailureAnimalObjective() > 0) 
	{
		int foundAnimalObjective = 0;	
		// One slot per failing "Cube" name, starting at the current slot; animalIndex[i] maps the
		// i-th slot to its level objective.
		int numOfAnimalFailueObjectives = checkFailureAnimalObjective();
				
		for (int i = 0; i < numOfAnimalFailueObjectives; i++) {
				selectFrameToPlayByFrameLabel(movieClip, "collectAnimalObjectives", objectiveSlotNumber + i, animalIndex[i]);
				foundAnimalObjective++;
		} 
		
		objectiveSlotNumber += foundAnimalObjective; //Increment slot number for next objectives
						
	}
	
	if (levelData.collectEggcellentObjectives != null && levelData.collectEggcellentObjectives.Count != 0 && findFailureObjective ("Egg") > 0) 
	{
		// Only the eggs still uncollected in the level's scene take a slot.
		List<FarmGameScene.EggcellentCollectionData> eggs = FindObjectOfType<FarmGameScene>().farmLevelData.collectEggcellentObjectives;
		// Eggs are read from the running FarmGameScene by the same index as levelData, so both
		// lists are taken to be in the same order. The post-increment puts the first uncompleted
		// egg at the current slot; starting at slot 3 with eggs 1 and 2 incomplete, they fill
		// slots 3 and 4.
		for (int i = 0; i < levelData.collectEggcellentObjectives.Count; i++) 
		{
			if (!eggs[i].Completed)
				selectFrameToPlayByFrameLabel(movieClip, "collectEggcellentObjectives", objectiveSlotNumber + failedEggObjectives++, i);						
		}
		objectiveSlotNumber += failedEggObjectives; //Increment slot number for next objectives
	}

	// The frame label comes from failure-name counts plus the number of uncompleted eggs, not from
	// the slots actually filled.
	totalObjectiveNumber = findFailureObjective("BreakObjective") + findFailureObjective("Collect") + findFailureObjective ("Corn") + findFailureObjective ("Wheat") + checkFailureAnimalObjective() + failedEggObjectives;
	
	if (hasScoreObjective) 
	{
		// With a score failure the score layout plays regardless of the slot count.
		movieClip.gotoAndPlay("objectiveWithScore");
	} 
	else 
	{
		movieClip.gotoAndStop(movieClip.getFrameLabel("objectiveWithSlots" + totalObjectiveNumber));
	}
 }
		
	/// <summary>
	/// Counts failure names containing Name as a case-sensitive substring, e.g. "Egg" matches any
	/// name with "Egg" in it; an empty list gives 0.
	/// </summary>
	private int findFailureObjective(string Name)
	{	
		int failueObjectiveCounter = 0;
				
		for (int i = 0; i < failureObjectiveNames.Count; ++i) {			
			if (failureObjectiveNames[i].Contains(Name)) {
				failueObjectiveCounter++;
			}	
		}

		return failueObjectiveCounter;		
	}
	
	/// <summary>
	/// Returns the number of failure names containing "Cube" and, as a side effect, appends those
	/// names to animalFail and the matching level objective indexes to animalIndex; a name matching
	/// several objectives adds each index.
	/// </summary>
	private int checkFailureAnimalObjective()
	{
		int failueCubeObjectiveCounter = 0;
		int trueAnimalObjNumber = 0;

		for (int i = 0; i < failureObjectiveNames.Count; ++i) {			
			if (failureObjectiveNames[i].Contains("Cube")) {
				failueCubeObjectiveCounter++;
				animalFail.Add(failureObjectiveNames[i]);
			}	
		}
		
		if (failueCubeObjectiveCounter != 0) {
			trueAnimalObjNumber = failueCubeObjectiveCounter;
		}
		
		for (int i = 0; levelData.collectAnimalObjectives != null && i < levelData.collectAnimalObjectives.Count; ++i) {
			for (int j = 0; j < animalFail.Count; ++j) {
				if (levelData.collectAnimalObjectives[i].Name == animalFail[j]) {
					animalIndex.Add(i);
				}
			}
		}
		return trueAnimalObjNumber;
	}
 
    
    protected override void handleClick(string buttonName)
    {
		//Friend Slider buttons
		if (friendSlider.HandleClick(buttonName) == true)
			return;
		
        // Reached only for buttons the friend slider did not handle.
        switch (buttonName)
        {                        
           case "buttonCloseAll01":            
               closeSelf("transitionOut");
			   M3SceneManager.GetInstance().LoadPreviousScene();
            break;
            
            case "buttonReplayAllWiggle01":   
                // Closes without loading a scene, so the caller sees DID_RESTART "true".
                returnData["DID_RESTART"] = "true";
                closeSelf("transitionOut");
            break;

		case "buttonFacebookAllWiggle":
					// Does nothing when a valid session already exists; otherwise shows a loader
					// during login, logs the analytics event and hides the loader whatever the
					// outcome, then reactivates the slider only on success.
					if (!CYROTO.IsLoggedInWithValidSession) 
                    { 
                        ExtraMiniLoaderHelper.instance.ShowExtraMiniLoader(true);
                        LoginHelper.GetInstance().Login((success) =>{
							FarmCubeAnalytics.getInstance().FBLogin();
                            ExtraMiniLoaderHelper.instance.ShowExtraMiniLoader(false);    
                            if (success == true)
                            {
                                friendSlider.DidBecomeActive ();
                            }

                        });
                    }  
                    break;
        }
        
    }


}
