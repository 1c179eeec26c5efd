using UnityEngine;

/// <summary>
/// Shown on the map node after the last level: more levels are coming. It points the player to the
/// game's Facebook page meanwhile.
/// </summary>
public class ComingSoonPopup : SwfPopup
{
    private const string FACEBOOK_PAGE_URL = "https://www.facebook.com/FarmCubes";

    public override void OnAndroidBack()
    {
        closeSelf("transitionOut");
    }

    protected override void handleClick(string buttonName)
    {
        switch (buttonName)
        {
            case "buttonFacebook01":
                FarmCubeAnalytics.getInstance().VisitFaceBook(Analytics.ScreenType.ComingSoonScreen);
                Application.OpenURL(FACEBOOK_PAGE_URL);
                break;
            case "buttonOk01":
            case "buttonClose":
                closeSelf("transitionOut");
                break;
        }
    }
}
