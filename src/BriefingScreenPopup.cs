using System.Collections.Generic;
using pumpkin.display;

/// <summary>
/// The briefing of a level (param: its number, int or string): goals, stars so far and the
/// friends' ranking. Play spends a heart and starts the level; with no heart left the out-of-hearts
/// popup opens over it and DID_OUT_OF_HEARTS = "true" is returned.
/// </summary>
public class BriefingScreenPopup : SwfPopup
{
    /// <summary>
    /// Frame labels of the blocker goal, by obstacle index of the level's breakObstaclesObjectives.
    /// </summary>
    private static readonly string[] BLOCKER_LABELS = { "HeavyBlocker_hp1", "HeavyBlocker_hp2", "HeavyBlocker_hp3", "HeavyCage_hp1", "HeavyCage_hp2", "Mud",
        "StandardBlocker_A_hp1", "StandardBlocker_A_hp2", "StandardBlocker_A_hp3", "StandardBlocker_A_hp4", "StandardBlocker_A_hp5", "StandardBlocker_A_hp6", "MovingBlocker" };

    private int levelNumber;
    private FriendSlider friendSlider;

    /// <summary>
    /// The goal slots of a level in panel order (blockers in one slot, grass, corn, wheat, then
    /// each animal and each egg goal), as the slots' frame labels.
    /// </summary>
    private static List<string> ObjectiveLabels(FCLevelData levelData)
    {
        List<string> labels = new List<string>();
        if (levelData.breakObstaclesObjectives != null)
        {
            for (int i = 0; i < levelData.breakObstaclesObjectives.Length && i < BLOCKER_LABELS.Length; i++)
            {
                if (levelData.breakObstaclesObjectives[i] != 0)
                {
                    labels.Add(BLOCKER_LABELS[i]);
                    break;
                }
            }
        }
        if (levelData.collectObjectiveTile != 0)
        {
            labels.Add("Grass");
        }
        if (levelData.collectCornObjective != 0)
        {
            labels.Add("Corn");
        }
        if (levelData.collectWheatObjective != 0)
        {
            labels.Add("Wheat");
        }
        foreach (FarmGameScene.AnimalCollectionData animal in levelData.collectAnimalObjectives)
        {
            labels.Add(animal.Name + "_Level" + animal.Level);
        }
        foreach (FarmGameScene.EggcellentCollectionData egg in levelData.collectEggcellentObjectives)
        {
            labels.Add(egg.Name + "_Egg_Level" + egg.EggcellentCount);
        }
        return labels;
    }

    public override void DidBecomeActive()
    {
        base.DidBecomeActive();
        returnData["DID_OUT_OF_HEARTS"] = "false";
    }

    public override void DidBecomeDeactive()
    {
        if (friendSlider != null)
        {
            friendSlider.DidBecomeDeactive();
        }
        base.DidBecomeDeactive();
    }

    protected override void InitPopup()
    {
        levelNumber = int.Parse(param.ToString());
        FCLevelData levelData = LevelDataManager.GetLevelDataById(levelNumber);

        SetTextField("textHolderLevel01.txtLevelNumber", "Level " + levelNumber, "Shadow");
        GetMovieClip("starsBriefing01").gotoAndStop("stars" + UserProgressHandler.GetInstance().Controller.GetLevelStar(levelNumber));

        MovieClip goalPanel = GetMovieClip("goalPanel01");
        List<string> labels = ObjectiveLabels(levelData);
        for (int i = 0; i < labels.Count; i++)
        {
            (goalPanel.getChildByName("goal0" + (i + 1)) as MovieClip).gotoAndStop(labels[i]);
        }
        if (levelData.scoreObjective != 0)
        {
            goalPanel.gotoAndStop("goalWithSlotsScore");
            SetTextField("goalPanel01.textScoreHolder.txtScore", levelData.scoreObjective.ToString(), null);
        }
        else
        {
            goalPanel.gotoAndStop("goalWithSlots" + labels.Count);
        }

        friendSlider = new FriendSlider(this, GetMovieClip("screenModuleFriendSlider"), levelNumber);
        FarmCubeAnalytics.getInstance().SpawnBriefingScreenFirstTimeForLevel(levelNumber);
    }

    public override void OnAndroidBack()
    {
        close();
    }

    protected override void handleClick(string buttonName)
    {
        if (friendSlider != null && friendSlider.HandleClick(buttonName))
        {
            return;
        }

        switch (buttonName)
        {
            case "buttonPlayAll01":
                play();
                break;
            case "buttonCloseAll01":
                close();
                break;
            case "buttonFacebookAllWiggle":
                if (!CYROTO.IsLoggedInWithValidSession)
                {
                    ExtraMiniLoaderHelper.instance.ShowExtraMiniLoader(true);
                    LoginHelper.GetInstance().Login(success =>
                    {
                        FarmCubeAnalytics.getInstance().FBLogin();
                        ExtraMiniLoaderHelper.instance.ShowExtraMiniLoader(false);
                        if (success)
                        {
                            friendSlider.DidBecomeActive();
                        }
                    });
                }
                break;
        }
    }

    private void play()
    {
        if (!UserItemHandler.GetInstance().Controller.UseHeart())
        {
            returnData["DID_OUT_OF_HEARTS"] = "true";
            PopupManager.SpawnPopup(PopupType.OutOfHeartsPopup, levelNumber.ToString(), null);
            return;
        }

        LevelDataManager.SelectLevelById(levelNumber);
        FarmEventCenter.SubmitEvent(FarmEvent.LevelStart, null);
        FarmCubeAnalytics.getInstance().StartOrEnterLevel(levelNumber, true);
        closeSelf("transitionOut");

        // In the level itself (after a replay) the board starts over in place.
        FarmGameScene gameScene = UnityEngine.Object.FindObjectOfType<FarmGameScene>();
        if (gameScene != null)
        {
            gameScene.Restart();
        }
        else
        {
            M3SceneManager.GetInstance().LoadScene("GameScene");
        }
    }

    /// <summary>
    /// Closing the briefing inside a finished level leads back to the map.
    /// </summary>
    private void close()
    {
        closeSelf("transitionOut");
        if (UnityEngine.Object.FindObjectOfType<FarmGameScene>() != null)
        {
            M3SceneManager.GetInstance().LoadScene("AdvScene");
        }
    }
}
