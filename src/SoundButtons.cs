/// <summary>
/// Binds two SWF toggle buttons to the sound manager's mute flags. Start copies IsBGMuted and
/// IsSFXMuted into each button's IsToggleButton state. Each click flips that button's state and
/// writes it back, so a toggled-on button means its channel is muted.
/// </summary>
public class SoundButtons : SwfScreen
{

    protected override void Start()
    {
        base.Start();

        GetButton("buttonMusic01").IsToggleButton = FarmSoundManager.Instance.IsBGMuted;
        GetButton("buttonSound01").IsToggleButton = FarmSoundManager.Instance.IsSFXMuted;

    }

    protected override void processSwf()
    {
        base.processSwf();

    }

    protected override void handleClick(string buttonName)
    {
        switch (buttonName)
        {
            case "buttonMusic01":

                GetButton("buttonMusic01").IsToggleButton = !GetButton("buttonMusic01").IsToggleButton;
                FarmSoundManager.Instance.IsBGMuted = GetButton("buttonMusic01").IsToggleButton;

                break;

            case "buttonSound01":

                GetButton("buttonSound01").IsToggleButton = !GetButton("buttonSound01").IsToggleButton;
                FarmSoundManager.Instance.IsSFXMuted = GetButton("buttonSound01").IsToggleButton;

                break;
        }
    }
}
