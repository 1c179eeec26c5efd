using System.Collections.Generic;

/// <summary>
/// Passes every analytics event and session change to each added service bridge.
/// </summary>
public class AnalyticsCenter
{
	private static AnalyticsCenter instance;

	private List<IAnalyticsBridge> bridges = new List<IAnalyticsBridge>();

	public static AnalyticsCenter getInstance()
	{
		if (instance == null)
		{
			instance = new AnalyticsCenter();
		}
		return instance;
	}

	/// <summary>
	/// The bridge's session starts at once, since the game starts no session at launch.
	/// </summary>
	public void addServiceBridge(IAnalyticsBridge bridge)
	{
		bridges.Add(bridge);
		bridge.startSession();
	}

	public void startSession()
	{
		bridges.ForEach(bridge => bridge.startSession());
	}

	public void endSession()
	{
		bridges.ForEach(bridge => bridge.endSession());
	}

	public void logEventWithParameters(string eventName, Dictionary<string, string> parameters)
	{
		bridges.ForEach(bridge => bridge.logEventWithParameters(eventName, parameters, false));
	}
}
