/// <summary>
/// Tells that the store cannot be reached. "Retry" closes it with RETRY = "true", so the gold
/// popup tries the purchase again.
/// </summary>
public class BuyGoldReconnectPopup : SwfPopup
{
    public override void OnAndroidBack()
    {
        closeSelf("transitionOut");
    }

    protected override void handleClick(string buttonName)
    {
        switch (buttonName)
        {
            case "buttonRetry01":
                returnData["RETRY"] = "true";
                closeSelf("transitionOut");
                break;
            case "buttonClose":
                closeSelf("transitionOut");
                break;
        }
    }
}
