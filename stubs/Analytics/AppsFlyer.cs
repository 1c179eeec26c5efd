// Stand-in for the AppsFlyer Unity plug-in (install and in-app event attribution). Nothing is
// sent: the dev key, the app launches and the events are recorded.
using System.Collections.Generic;

public static class AppsFlyer
{
    public static string DevKey;

    public static int AppLaunches;

    /// <summary>Events tracked, in order: name and values.</summary>
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> TrackedEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();

    public static void setAppsFlyerKey(string key)
    {
        DevKey = key;
    }

    public static void trackAppLaunch()
    {
        AppLaunches++;
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        TrackedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, eventValues == null ? null : new Dictionary<string, string>(eventValues)));
    }
}
