/*
 * Confirms leaving the game: close or no dismisses the popup, while yes starts local notifications
 * and then quits the application.
 */
using UnityEngine;

public class ExitConfirmPopup : SwfPopup 
{
	protected override void handleClick(string buttonName)
	{
		if(buttonName == "buttonClose" || buttonName == "buttonNo01")
		{
			closeSelf();
		}
		else if(buttonName == "buttonYes01")
		{
            FarmCubesLocalNotificationManager.Instance.StartNotification();
			
			Application.Quit();
		}		
	}
}
