/// <summary>
/// Google AdWords conversion tracking, sent through Google Analytics when
/// CYROTOConfig.EnableConversionTracking is set: the launch is reported as the configured
/// conversion (action: conversion id, label: conversion label, value: conversion value in
/// hundredths).
/// </summary>
public class GoogleAdsEventTracker : IAdsEventTracker
{
	private GoogleAnalyticsV3 googleAnalytics;

	public GoogleAdsEventTracker(GoogleAnalyticsV3 googleAnalytics)
	{
		this.googleAnalytics = googleAnalytics;
	}

	public void ActivateApp()
	{
		CYROTOConfig config = CYROTOConfig.inst;
		if (config.EnableConversionTracking)
		{
			googleAnalytics.LogEvent("AdWordsConversion", config.ConversionID, config.ConversionLabel,
				(long)(double.Parse(config.ConversionValue, System.Globalization.CultureInfo.InvariantCulture) * 100));
		}
	}
}
