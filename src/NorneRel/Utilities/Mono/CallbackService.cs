/*
 * Fires registered actions again and again at fixed time intervals, driven by a caller that passes
 * frame delta times to Update. callbackRegistry maps each action to its single interval.
 * intervalCallbackMapping, intervalList and timerPool hold, for each interval, its callbacks, its
 * place in the iteration order and its elapsed time. Register and unregister keep these in step,
 * adding an interval with its first callback and dropping it with its last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NorneRel.Utilities.Mono
{
	public class CallbackService : IMonoUtilityService
	{
		private Dictionary<float, float> timerPool;

		private Dictionary<Action, float> callbackRegistry;

		private Dictionary<float, List<Action>> intervalCallbackMapping;

		private List<float> intervalList;

		public CallbackService()
		{
			timerPool = new Dictionary<float, float>();

			callbackRegistry = new Dictionary<Action, float>();

			intervalCallbackMapping = new Dictionary<float, List<Action>>();

			intervalList = new List<float>();
		}

		public void RegisterForRepeatedCallback(Action callback, float interval)
		{
			// Removing any earlier registration first lets an action move to a new interval, and
			// stops the Add below from throwing on a duplicate key.
			UnregisterCallback(callback);

			callbackRegistry.Add(callback, interval);

			// Intervals are matched by exact float equality, so 0.5 and 0.50001 get separate
			// timers.
			if(intervalCallbackMapping.ContainsKey(interval))
			{
				Debug.Log("Registering '" + callback.Method.Name + "' for repeated callbacks.");

				intervalCallbackMapping[interval].Add(callback);
			}	
			else
			{
				Debug.Log("Registering new interval '" + interval + "' with '" + callback.Method.Name + "' for repeated callbacks.");

				intervalCallbackMapping.Add(interval, new List<Action>{callback});

				intervalList.Add(interval);

				timerPool.Add(interval, 0);
			}
		}

		public void UnregisterCallback(Action callback)
		{
			if(callbackRegistry.ContainsKey(callback))
			{
				float callbackInterval = callbackRegistry[callback];

				if(intervalCallbackMapping.ContainsKey(callbackInterval))
				{
					Debug.Log("Removing '" + callback.Method.Name + "' from list of associated callbacks for interval '" + callbackInterval + "'");

					intervalCallbackMapping[callbackInterval].Remove(callback);

					// When the last callback leaves, the interval is dropped from all three
					// per-interval structures, so Update stops counting it.
					if(intervalCallbackMapping[callbackInterval].Count <= 0)
					{
						Debug.Log("Interval '" + callbackInterval + "' has no more associated callbacks. Removing it from registers.");

						intervalCallbackMapping.Remove(callbackInterval);

						intervalList.Remove(callbackInterval);

						timerPool.Remove(callbackInterval);
					}
				}

				Debug.Log("UnRegistering '" + callback.Method.Name + "' from callback register");

				callbackRegistry.Remove(callback);
			}
		}

		/// <summary>
		/// All work happens before the single yield, so one MoveNext call handles one frame's
		/// delta.
		/// </summary>
		public IEnumerator Update(float deltaTime)
		{
			for(var tiIndex = 0; tiIndex < intervalList.Count; tiIndex++)
			{
				var interval = intervalList[tiIndex];

				timerPool[interval] += deltaTime;

				if(timerPool[interval] >= interval)
				{
					// Copying to an array lets a callback register or unregister actions without
					// changing the collection being walked.
					var callbacks = intervalCallbackMapping[interval].ToArray();

					for(var ci = 0; ci < callbacks.Length; ci++)
					{
						if(callbacks[ci] != null)
						{
							callbacks[ci]();
						}
					}

					// Reset to zero, not reduced by the interval, so overshoot is dropped:
					// interval 1 with frames of 0.6 fires at 1.2, then again at 2.4. An interval
					// whose last callback unregistered itself is gone and stays gone.
					if(timerPool.ContainsKey(interval))
					{
						timerPool[interval] = 0f;
					}
				}
			}

			yield return null;
		}

		/// <summary>
		/// After this every collection is null, so the service cannot be used again.
		/// </summary>
		public void Dispose()
		{
			if(callbackRegistry != null)
			{
				callbackRegistry.Clear();
			}

			if(intervalCallbackMapping != null)
			{
				intervalCallbackMapping.Clear();
			}

			if(timerPool != null)
			{
				timerPool.Clear();
			}

			if(intervalList != null)
			{
				intervalList.Clear();
			}

			callbackRegistry = null;

			intervalCallbackMapping = null;

			timerPool = null;

			intervalList = null;
		}
	}
}
