using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The ad attribution trackers of the game.
/// </summary>
public class AdsEventCenter
{
	private static AdsEventCenter instance;

	private List<IAdsEventTracker> trackers = new List<IAdsEventTracker>();
	private List<IAdsEventTracker> inactiveTrackers = new List<IAdsEventTracker>();

	public static AdsEventCenter GetInstance()
	{
		if (instance == null)
		{
			instance = new AdsEventCenter();
		}
		return instance;
	}

	public void AddTracker(IAdsEventTracker tracker)
	{
		trackers.Add(tracker);
		inactiveTrackers.Add(tracker);
	}

	/// <summary>
	/// Reports the launch through the trackers added since the last call, so one launch is not
	/// reported twice by a tracker.
	/// </summary>
	public void ActivateApp()
	{
		foreach (IAdsEventTracker tracker in inactiveTrackers)
		{
			tracker.ActivateApp();
		}
		inactiveTrackers.Clear();
	}

	/// <summary>
	/// The first tracker of the type; null when none was added.
	/// </summary>
	public T GetTracker<T>() where T : class, IAdsEventTracker
	{
		return trackers.OfType<T>().FirstOrDefault();
	}
}
