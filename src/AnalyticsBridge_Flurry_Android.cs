using System.Collections.Generic;

/// <summary>
/// Sends the analytics events to Flurry (Android plug-in). setData must give the "APIKey" before
/// the session starts.
/// </summary>
public class AnalyticsBridge_Flurry_Android : IAnalyticsBridge
{
	private string apiKey;

	public void startSession()
	{
		FlurryAndroid.onStartSession(apiKey);
	}

	public void setData(Dictionary<string, string> data)
	{
		apiKey = data["APIKey"];
	}

	public void logEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed, bool isDynamic = false)
	{
		FlurryAndroid.logEvent(eventName, parameters, isTimed);
	}

	public void endSession()
	{
		FlurryAndroid.onEndSession();
	}
}
