// Stand-in for the project's bridge to PlayMaker FSMs (PlayMakerEventBridge) and the names of the
// events it sends (PlayMakerExternalEvent). The tutorial FSMs are not part of the game's code, so
// an event reaches no FSM; each is recorded in DispatchedEvents.
using System.Collections.Generic;

public static class PlayMakerEventBridge
{
    public static readonly List<string> DispatchedEvents = new List<string>();

    public static void DispatchEvent(string eventName)
    {
        DispatchedEvents.Add(eventName);
    }
}

public static class PlayMakerExternalEvent
{
    public const string FINISHED_GROWING = "FINISHED_GROWING";
    public const string GROW_POPUP_SPAWNED = "GROW_POPUP_SPAWNED";
    public const string OPENNED_PUB_CENTER = "OPENNED_PUB_CENTER";
    public const string PRESS_GROW = "PRESS_GROW";
    public const string PRESS_PUB_CENTER_BUTTON = "PRESS_PUB_CENTER_BUTTON";
    public const string PRESS_RODEO_JOE = "PRESS_RODEO_JOE";
    public const string PUB_TUTORIAL_LEVEL_UNLOCKED = "PUB_TUTORIAL_LEVEL_UNLOCKED";
}
