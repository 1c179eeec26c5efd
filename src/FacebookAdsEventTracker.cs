/// <summary>
/// Facebook app-install attribution: reports the app launch to Facebook.
/// </summary>
public class FacebookAdsEventTracker : IAdsEventTracker
{
	public void ActivateApp()
	{
		FB.ActivateApp();
	}
}
