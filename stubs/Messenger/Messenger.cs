// Stand-in for the Messenger event bus, a global static class of named events: AddListener keeps a
// handler under an event name, Invoke calls that name's handlers in the order they were added, and
// handlers added with removeAfterInvoke run once and are then dropped. Handlers added while an
// Invoke runs wait for the next Invoke.
using System;
using System.Collections.Generic;

public static class Messenger
{
    static readonly Dictionary<string, List<KeyValuePair<Action, bool>>> listeners = new Dictionary<string, List<KeyValuePair<Action, bool>>>();

    public static void AddListener(string eventType, Action handler, bool removeAfterInvoke)
    {
        List<KeyValuePair<Action, bool>> list;
        if (!listeners.TryGetValue(eventType, out list)) listeners[eventType] = list = new List<KeyValuePair<Action, bool>>();
        list.Add(new KeyValuePair<Action, bool>(handler, removeAfterInvoke));
    }

    public static void Invoke(string eventType)
    {
        List<KeyValuePair<Action, bool>> list;
        if (!listeners.TryGetValue(eventType, out list)) return;
        foreach (var listener in list.ToArray())
        {
            if (listener.Value) list.Remove(listener);
            listener.Key();
        }
    }
}
