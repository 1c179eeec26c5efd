/*
 * Implements IAnalyticsBridge by writing each session start, event and session end to the Unity
 * console through Debug.Log, marking timed events and appending the event's parameters.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Writes the analytics calls to the console, for debugging.
/// </summary>
public class AnalyticsBridge_Debug_Editor : IAnalyticsBridge
{
	public void startSession()
	{
		Debug.Log("Analytics: startSession");
	}

	public void logEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed, bool isDynamic = false)
	{
		Debug.Log("Analytics: " + eventName + (isTimed ? " (timed)" : "") + format(parameters));
	}

	public void endSession()
	{
		Debug.Log("Analytics: endSession");
	}

	private static string format(Dictionary<string, string> parameters)
	{
		// Each pair brings its own leading ", ", so {Level=003} gives ", Level=003", and an empty
		// dictionary gives an empty string, leaving the line ending at the event name.
		return string.Concat(parameters.Select(parameter => ", " + parameter.Key + "=" + parameter.Value));
	}
}
