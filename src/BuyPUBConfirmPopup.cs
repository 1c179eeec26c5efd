/// <summary>
/// Confirms a premium booster bought with gold (param: the PUB, already unlocked).
/// </summary>
public class BuyPUBConfirmPopup : SwfPopup
{
    protected override void InitPopup()
    {
        PUB pub = (PUB)param;
        GetMovieClip("pubCGI01").gotoAndStop(pub.GetFrameLabel(pub.Level));
        SetTextField("textContainerPubHeadline01.txtPubName", pub.Name, "Shadow");
        FarmSoundManager.Instance.Play("UpgradePUB".GetHashCode());
    }

    public override void OnAndroidBack()
    {
        closeSelf("transitionOut");
    }

    protected override void handleClick(string buttonName)
    {
        if (buttonName == "buttonOk01")
        {
            closeSelf("transitionOut");
        }
    }
}
