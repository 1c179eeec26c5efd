using System.Collections.Generic;

/// <summary>
/// Base of the game's analytics: the events every game of this kind reports (app opens, Facebook
/// login, messages, viral actions, board actions) and the parameters sent with each event.
/// </summary>
public abstract class Analytics
{
	/// <summary>
	/// Screens named as where an event happens or where the player came from.
	/// </summary>
	public enum ScreenType
	{
		ComingSoonScreen,
		PermaShopScreen,
		GoldScreen,
		/// <summary>
		/// The gold shop: the same screen as GoldScreen, which the UI passes.
		/// </summary>
		GoldShopScreen = GoldScreen,
		MapScreen,
		GameScreen,
		LevelEndScreen,
		CreditsScreen,
		EULAScreen,
		SupportScreen
	}

	/// <summary>
	/// Requests between friends; the event is named after the value without "Action_".
	/// </summary>
	public enum ViralActionType
	{
		Action_304_RequestHeart,
		Action_306_SendHeart
	}

	/// <summary>
	/// The level of the last PlayLevel, sent with the events of that level.
	/// </summary>
	protected int _lastLevelStarted;

	/// <summary>
	/// A new dictionary for each event: the furthest unlocked level once progress is loaded, and
	/// the install date once stored.
	/// </summary>
	protected Dictionary<string, string> getDefaultParameters()
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		UserProgressController progress = UserProgressHandler.GetInstance().Controller;
		if (progress != null)
		{
			parameters.Add("FurthestLevel", padZeroes(progress.GetLastUnlockedNodeId(false)));
		}
		if (PersistentStorage.Exists("InstallDate"))
		{
			parameters.Add("InstallDate", PersistentStorage.GetString("InstallDate"));
		}
		return parameters;
	}

	/// <summary>
	/// Three digits at least: 7 gives "007".
	/// </summary>
	protected string padZeroes(int number)
	{
		return number.ToString("000");
	}

	protected void GameBoardAction(string action)
	{
		Dictionary<string, string> parameters = getDefaultParameters();
		parameters.Add("LevelNumber", padZeroes(_lastLevelStarted));
		AnalyticsCenter.getInstance().logEventWithParameters(action, parameters);
	}

	/// <summary>
	/// Every time the game comes to the front, launch included.
	/// </summary>
	public void OpenApp()
	{
		AnalyticsCenter.getInstance().logEventWithParameters("OpenApp", getDefaultParameters());
	}

	/// <summary>
	/// A launch of the game, not a return from the background.
	/// </summary>
	public void OpenAppFresh()
	{
		AnalyticsCenter.getInstance().logEventWithParameters("OpenAppFresh", getDefaultParameters());
	}

	public void FBLogin()
	{
		AnalyticsCenter.getInstance().logEventWithParameters("FBLogin", getDefaultParameters());
	}

	public void FBLogout()
	{
		AnalyticsCenter.getInstance().logEventWithParameters("FBLogout", getDefaultParameters());
	}

	public void ViewMessage()
	{
		AnalyticsCenter.getInstance().logEventWithParameters("ViewMessage", getDefaultParameters());
	}

	/// <summary>
	/// acceptAll: every message was accepted at once, not a single one.
	/// </summary>
	public void AcceptMessage(bool acceptAll)
	{
		Dictionary<string, string> parameters = getDefaultParameters();
		parameters.Add("AcceptAll", acceptAll.ToString());
		AnalyticsCenter.getInstance().logEventWithParameters("AcceptMessage", parameters);
	}

	public void ViralAction(ViralActionType viralAction)
	{
		AnalyticsCenter.getInstance().logEventWithParameters(viralAction.ToString().Replace("Action_", ""), getDefaultParameters());
	}
}
