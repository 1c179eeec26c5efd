/*
 * Settings popup that toggles music and sound-effect muting and logs the player in or out through
 * LoginHelper. Start copies the sound manager's mute flags into the two toggle buttons and labels
 * the Facebook button by session state. handleClick keeps button state and mute flags in step, and
 * reloads AdvScene after a login change.
 */
using Facebook.MiniJSON;

public class GameSettingPopup : SwfPopup
{
	public GameSettingPopup()
	{
	}

	protected override void Start()
	{
		base.Start();
		this.facebookButtonSetup();
		// A toggled-on button means muted, so each button shows the current mute state when the
		// popup opens.
		base.GetButton("buttonMusic01").IsToggleButton = FarmSoundManager.Instance.IsBGMuted;
		base.GetButton("buttonSound01").IsToggleButton = FarmSoundManager.Instance.IsSFXMuted;
	}

	private void facebookButtonSetup()
	{
		if (CYROTO.IsLoggedInWithValidSession)
		{
			base.SetTextField("buttonFacebook01.textHolderFacebookConnect.txtConnectToFacebook", "Log Out", "Shadow");
		}
		else
		{
			base.SetTextField("buttonFacebook01.textHolderFacebookConnect.txtConnectToFacebook", "Log In", "Shadow");
		}
	}

	public override void OnAndroidBack()
	{
		this.closeSelf("transitionOut", null);
	}

	protected override void handleClick(string buttonName)
	{
		switch (buttonName)
		{
			case "buttonFacebook01":
				this.closeSelf("transitionOut", null);
				if (CYROTO.IsLoggedInWithValidSession)
				{
					FarmCubeAnalytics.getInstance().FBLogout();
					LoginHelper.GetInstance().Logout();
					M3SceneManager.GetInstance().LoadScene("AdvScene", null);
				}
				else
				{
					ExtraMiniLoaderHelper.instance.ShowExtraMiniLoader(true);
					LoginHelper.GetInstance().Login(delegate(bool success)
					{
						if (success)
						{
							FarmCubeAnalytics.getInstance().FBLogin();
							M3SceneManager.GetInstance().LoadScene("AdvScene", null);
						}
						// Runs whether or not login succeeded, so the loader is hidden even when
						// no scene is loaded and the popup is already closed.
						ExtraMiniLoaderHelper.instance.ShowExtraMiniLoader(false);
					});
				}
				break;
			case "buttonSound01":
				// Flips the button first, then writes its new state to the mute flag, so a true
				// toggle means sound effects are muted.
				base.GetButton("buttonSound01").IsToggleButton = !base.GetButton("buttonSound01").IsToggleButton;
				FarmSoundManager.Instance.IsSFXMuted = base.GetButton("buttonSound01").IsToggleButton;
				break;
			case "buttonMusic01":
				base.GetButton("buttonMusic01").IsToggleButton = !base.GetButton("buttonMusic01").IsToggleButton;
				FarmSoundManager.Instance.IsBGMuted = base.GetButton("buttonMusic01").IsToggleButton;
				break;
			case "buttonBackAll01":
				this.closeSelf("transitionOut", null);
				break;
		}
	}
}
