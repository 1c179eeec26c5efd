using System.Collections.Generic;

/// <summary>
/// AppsFlyer attribution: the app launch and custom events. The product list maps store product
/// ids to AppsFlyer names and the price list gives their prices.
/// </summary>
public class AppsFlyerAdsEventTracker : IAdsEventTracker
{
	private string devKey;
	private Dictionary<string, string> products;
	private Dictionary<string, float> prices;

	public AppsFlyerAdsEventTracker(string devKey, Dictionary<string, string> products, Dictionary<string, float> prices)
	{
		this.devKey = devKey;
		this.products = products;
		this.prices = prices;
	}

	public void ActivateApp()
	{
		AppsFlyer.setAppsFlyerKey(devKey);
		AppsFlyer.trackAppLaunch();
	}

	/// <summary>
	/// The value is sent as the event's "value"; a store product id is sent with its AppsFlyer name
	/// and price as well.
	/// </summary>
	public void CustomEvent(string eventName, string value)
	{
		Dictionary<string, string> eventValues = new Dictionary<string, string> { { "value", value } };
		if (products.ContainsKey(value))
		{
			eventValues.Add("af_content_id", products[value]);
			eventValues.Add("af_revenue", prices[value].ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
		AppsFlyer.trackRichEvent(eventName, eventValues);
	}
}
