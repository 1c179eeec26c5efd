using System.Collections.Generic;

/// <summary>
/// AppsFlyer attribution: the app launch and custom events. The game reports no purchases to
/// AppsFlyer, so its product and price lists are not used.
/// </summary>
public class AppsFlyerAdsEventTracker : IAdsEventTracker
{
	private string devKey;

	public AppsFlyerAdsEventTracker(string devKey, Dictionary<string, string> products, Dictionary<string, float> prices)
	{
		this.devKey = devKey;
	}

	public void ActivateApp()
	{
		AppsFlyer.setAppsFlyerKey(devKey);
		AppsFlyer.trackAppLaunch();
	}

	/// <summary>
	/// The value is sent as the event's "value".
	/// </summary>
	public void CustomEvent(string eventName, string value)
	{
		AppsFlyer.trackRichEvent(eventName, new Dictionary<string, string> { { "value", value } });
	}
}
