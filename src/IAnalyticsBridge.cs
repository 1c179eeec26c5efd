using System.Collections.Generic;

/// <summary>
/// One analytics service that AnalyticsCenter passes the game's events to.
/// </summary>
public interface IAnalyticsBridge
{
	void startSession();

	void logEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed, bool isDynamic = false);

	void endSession();
}
