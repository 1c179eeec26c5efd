/*
 * Closes on back, close or not-now, and opens the device mail client through a mailto URI with the
 * support address and subject filled in and an empty body.
 */
using UnityEngine;

public class FeedBackPopup : SwfPopup {

	public override void OnAndroidBack()
	{
		closeSelf();
	}

	protected override void handleClick(string buttonName)
	{
		if(buttonName == "buttonClose" || buttonName == "buttonNotNow01")
		{
			closeSelf();
		}
		else if(buttonName == "buttonEmailUs01")
		{
			string email = escapeURL("support+FC@gamestudio.example");
			string subject = escapeURL("Farm Cubes Feedback");
			string body = escapeURL("");
			
			Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
		}
	}

	private string escapeURL(string url)
	{
		return WWW.EscapeURL(url).Replace("+","%20");
	}
}
