/// <summary>
/// One ad network's install and app-launch attribution, kept by AdsEventCenter.
/// </summary>
public interface IAdsEventTracker
{
	/// <summary>
	/// Reports the app launch to the network.
	/// </summary>
	void ActivateApp();
}
