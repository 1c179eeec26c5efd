// Stand-in for the Google Analytics v3 plug-in for Unity: the GoogleAnalyticsV3 component and its
// event hits. Nothing is sent; every hit is recorded in LoggedEvents.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public class EventHit
    {
        public string Category;
        public string Action;
        public string Label;
        public long Value;
    }

    public static readonly List<EventHit> LoggedEvents = new List<EventHit>();

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        LoggedEvents.Add(new EventHit { Category = eventCategory, Action = eventAction, Label = eventLabel, Value = value });
    }

}
