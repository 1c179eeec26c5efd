/// <summary>
/// Asks whether to leave the level. Leaving reports the quit and goes back to the map; the heart
/// spent on the level is not returned.
/// </summary>
public class BackConfirmPopup : SwfPopup
{
    /// <summary>
    /// The level being left and its moves, for the quit report.
    /// </summary>
    public struct BackParams
    {
        public int LevelNumber;
        public int MovesUsed;
        public int MovesConstraint;
    }

    protected override void handleClick(string buttonName)
    {
        switch (buttonName)
        {
            case "buttonYes01":
                BackParams backParams = (BackParams)param;
                FarmCubeAnalytics.getInstance().QuitLevel(backParams.LevelNumber, backParams.MovesUsed, backParams.MovesConstraint);
                FarmEventCenter.SubmitEvent(FarmEvent.LevelQuit, null);
                closeSelf("transitionOut");
                M3SceneManager.GetInstance().LoadScene("AdvScene");
                break;
            case "buttonNo01":
            case "buttonClose":
                closeSelf("transitionOut");
                break;
        }
    }
}
