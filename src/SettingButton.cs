/// <summary>
/// Opens the game-settings popup when the SWF button named buttonSettings01 is clicked; Start and
/// processSwf only defer to the SwfScreen base class.
/// </summary>
public class SettingButton : SwfScreen
{
    protected override void Start()
    {
        base.Start();
    }

    protected override void processSwf()
    {
        base.processSwf();

    }

    protected override void handleClick(string buttonName)
    {
        switch (buttonName)
        {
            case "buttonSettings01":

                PopupManager.SpawnPopup(PopupType.GameSettingPopup);
                break;
        }
    }
}
