/// <summary>
/// Offers a Facebook connection after level 6. The map opens the next level's briefing when it
/// closes, whether or not the player connected.
/// </summary>
public class ConnectToFaceBookPopup : SwfPopup
{
    public override void OnAndroidBack()
    {
        FarmCubeAnalytics.getInstance().FBConnectClose();
        closeSelf("transitionOut");
    }

    protected override void handleClick(string buttonName)
    {
        switch (buttonName)
        {
            case "buttonFacebook01":
                // Input stays off while the login runs; the popup closes on its answer.
                enableInput(false);
                ExtraMiniLoaderHelper.instance.ShowExtraMiniLoader(true);
                LoginHelper.GetInstance().Login(delegate(bool success)
                {
                    ExtraMiniLoaderHelper.instance.ShowExtraMiniLoader(false);
                    if (success)
                    {
                        FarmCubeAnalytics.getInstance().FBLogin();
                    }
                    closeSelf("transitionOut");
                });
                break;
            case "buttonClose":
                FarmCubeAnalytics.getInstance().FBConnectClose();
                closeSelf("transitionOut");
                break;
        }
    }
}
