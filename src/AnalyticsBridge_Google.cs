using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Sends the analytics events to Google Analytics as event hits: category "FarmCubes", the event
/// name as action, the parameters ("key=value;...") as label. Google Analytics keeps its sessions
/// itself.
/// </summary>
public class AnalyticsBridge_Google : IAnalyticsBridge
{
	private const string EVENT_CATEGORY = "FarmCubes";

	private GoogleAnalyticsV3 googleAnalytics;

	public AnalyticsBridge_Google(GoogleAnalyticsV3 googleAnalytics)
	{
		this.googleAnalytics = googleAnalytics;
	}

	public void startSession()
	{
	}

	public void logEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed, bool isDynamic = false)
	{
		googleAnalytics.LogEvent(EVENT_CATEGORY, eventName, label(parameters), 0);
	}

	public void endSession()
	{
	}

	private static string label(Dictionary<string, string> parameters)
	{
		return string.Join(";", parameters.Select(parameter => parameter.Key + "=" + parameter.Value).ToArray());
	}
}
