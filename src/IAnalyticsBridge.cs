using System.Collections.Generic;

/// <summary>
/// One analytics service that AnalyticsCenter passes the game's events to.
/// </summary>
public interface IAnalyticsBridge
{
	void startSession();

	/// <summary>
	/// Service settings (e.g. an API key), given before the bridge is added.
	/// </summary>
	void setData(Dictionary<string, string> data);

	void logEvent(string eventName, bool isTimed);

	void logEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed, bool isDynamic = false);

	void endTimedEvent(string eventName);

	void endTimedEvent(string eventName, Dictionary<string, string> parameters);

	void endSession();
}
