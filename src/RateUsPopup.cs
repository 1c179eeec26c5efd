/*
 * Handles the rating prompt's buttons. Each choice stores 0 under "ShouldShowRatingPopup";
 * declining also opens the feedback popup.
 */
using UnityEngine;


public class RateUsPopup : SwfPopup
{
	public RateUsPopup()
	{
	}

	public override void OnAndroidBack()
	{
		base.closeSelf("transitionOut", null);
	}

	protected override void handleClick(string buttonName)
	{
		if (buttonName == "buttonClose")
		{
			base.closeSelf("transitionOut", null);
		}
		else
		{
			// Opens the store page for the current platform, where every non-Android platform gets
			// the iOS store link, and leaves this popup open.
			if (buttonName == "buttonAbsolutely01")
			{
				if (Application.platform == RuntimePlatform.Android)
				{
					Application.OpenURL("https://play.google.com/store/apps/details?id=example.unity.farmcubes");
				}
				else
				{
					Application.OpenURL("https://itunes.apple.com/us/app/farm-cubes/id914509923?ls=1&mt=8");
				}
				PlayerPrefs.SetInt("ShouldShowRatingPopup", 0);
				return;
			}
			// Closes first, then spawns the feedback popup. Button names that match no branch are
			// ignored.
			if (buttonName == "buttonNoWay01")
			{
				base.closeSelf("transitionOut", null);
				PopupManager.SpawnPopup(PopupType.FeedbackPopup, null, null);
				PlayerPrefs.SetInt("ShouldShowRatingPopup", 0);
				return;
			}
		}
	}
}
