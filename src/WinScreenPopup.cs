/// <summary>
/// The level-won screen (param "level;score"): score and stars, then on to the map, or a replay
/// (DID_RESTART = "true"). The first-time prefab for the first levels has no replay button.
/// </summary>
public class WinScreenPopup : SwfPopup
{
    public override void DidBecomeActive()
    {
        base.DidBecomeActive();
        returnData["DID_RESTART"] = "false";
    }

    protected override void InitPopup()
    {
        string[] values = param.ToString().Split(';');
        int levelNumber = int.Parse(values[0]);
        int score = int.Parse(values[1]);

        int stars = 0;
        foreach (int target in LevelDataManager.GetLevelDataById(levelNumber).scoreTarget)
        {
            if (score >= target)
            {
                stars++;
            }
        }

        SetTextField("textHolderLevel01.txtLevelNumber", "Level " + levelNumber, "Shadow");
        SetTextField("textHolderScore01.txtScore", score.ToString(), "Shadow");
        GetMovieClip("starsWin01").gotoAndStop("stars" + stars);

        // The day's quest progress is kept once a level is won.
        FarmEventCenter.SubmitEvent(FarmEvent.LevelSuccess, null);
        FarmCubeAnalytics.getInstance().WinFirstTimeForFirstTwoLevel(levelNumber);
        FarmCubeAnalytics.getInstance().WinOrLoseForLevel(levelNumber);
    }

    public override void OnAndroidBack()
    {
        goToMap();
    }

    protected override void handleClick(string buttonName)
    {
        switch (buttonName)
        {
            case "buttonNextAll01":
                goToMap();
                break;
            case "buttonReplayAll01":
                returnData["DID_RESTART"] = "true";
                closeSelf("transitionOut");
                break;
        }
    }

    private void goToMap()
    {
        closeSelf("transitionOut");
        M3SceneManager.GetInstance().LoadScene("AdvScene");
    }
}
