// Stand-in for Prime31's Flurry Analytics plug-in for Android (FlurryAndroid). Nothing is sent:
// the session's API key and every logged event are recorded.
using System.Collections.Generic;

public static class FlurryAndroid
{
    public class LoggedEvent
    {
        public string Name;
        public Dictionary<string, string> Parameters;
        public bool IsTimed;
    }

    /// <summary>The API key of the running session; null when no session runs.</summary>
    public static string SessionApiKey;

    public static readonly List<LoggedEvent> LoggedEvents = new List<LoggedEvent>();

    public static void onStartSession(string apiKey)
    {
        SessionApiKey = apiKey;
    }

    public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
    {
        LoggedEvents.Add(new LoggedEvent { Name = eventName, Parameters = parameters == null ? null : new Dictionary<string, string>(parameters), IsTimed = isTimed });
    }

    public static void onEndSession()
    {
        SessionApiKey = null;
    }
}
