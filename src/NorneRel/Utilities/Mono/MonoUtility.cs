/*
 * Creates a MonoUtilityGameObject and uses it to run coroutines for plain C# code. One main
 * coroutine steps every registered service once per frame with Time.deltaTime, and proxy
 * coroutines start a caller's enumerator after a delay. The callback service is created lazily on
 * the first register or unregister, and focus changes from the component are passed on through
 * OnApplicationFocusEvent. In test mode no GameObject is made, so the main coroutine never starts
 * and RunCoroutine logs an error and returns.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace NorneRel.Utilities.Mono
{
	public class MonoUtility
	{
		public enum DefaultMonoServices
		{
			CALLBACK_SERVICE
		}

		private Dictionary<DefaultMonoServices, IMonoUtilityService> monoServices;

		private CallbackService callbackService;

		public event Action<bool> OnApplicationFocusEvent;

		public MonoUtilityGameObject MonoEngine { get; private set; }

		public MonoUtility(bool testMode = false)
		{
			Initialize(testMode);
		}

		public void Dispose()
		{
			if(monoServices != null)
			{
				monoServices.Clear();
			}

			monoServices = null;

			if(MonoEngine)
			{
				MonoEngine.StopAllCoroutines();

				// Destroy takes effect at the end of the frame, so stopping coroutines first halts
				// them at once.
				UnityEngine.Object.Destroy(MonoEngine.gameObject);
			}
		}

		private void Initialize(bool testMode)
		{
			if(!testMode)
			{
				var monoUtilityGameObject = new GameObject("MonoUtilityGameObject");

				MonoEngine = monoUtilityGameObject.AddComponent<MonoUtilityGameObject>();

				// Plain assignment, so this replaces any handler already set on the component.
				MonoEngine.OnApplicationFocusCallback = HandleOnApplicationFocusCallback;
			}

			monoServices = new Dictionary<DefaultMonoServices, IMonoUtilityService>();

			StartMainCoroutine();
		}

		private void HandleOnApplicationFocusCallback(bool focusStatus)
		{
			if(OnApplicationFocusEvent != null)
			{
				OnApplicationFocusEvent(focusStatus);
			}
		}

		public void RegisterForRepeatedCallback(Action callback, float interval)
		{
			ResolveCallbackServiceRef();

			callbackService.RegisterForRepeatedCallback(callback, interval);
		}

		public void UnregisterCallback(Action callback)
		{
			ResolveCallbackServiceRef();

			callbackService.UnregisterCallback(callback);
		}

		public void RunCoroutine(IEnumerator coroutine, float delay = 0)
		{
			if(coroutine == null)
			{
				Debug.LogError("MonoUtility.RunCoroutine | coroutine cannot be null.");

				return;
			}

			if(!MonoEngine)
			{
				Debug.LogError("MonoUtility.RunCoroutine | MonoUtilityGameObject cannot be null.");

				return;
			}

			// The proxy unpacks these by position: index 0 is the enumerator and index 1 is the
			// delay, boxed as a float.
			var coroutineParams = new object[]{coroutine, delay};

			StartProxyCoroutine(coroutineParams);
		}

		#region HolderScriptRunners

		private void StartMainCoroutine()
		{
			if(MonoEngine)
			{
				MonoEngine.StartCoroutine(MainCoroutine());
			}
		}

		private void StartProxyCoroutine(object[] coroutineParams)
		{
			if(MonoEngine)
			{
				MonoEngine.StartCoroutine(ProxyCoroutine(coroutineParams));
			}
		}

		#endregion

		#region ComponentServices

		private void ResolveCallbackServiceRef()
		{
			if(callbackService == null)
			{
				callbackService = new CallbackService();

				// The null check above keeps this Add to one call, so the key is never duplicated.
				monoServices.Add(DefaultMonoServices.CALLBACK_SERVICE, callbackService);
			}
		}

		#endregion

		#region Coroutines

		private IEnumerator MainCoroutine()
		{
			// The loop ends once MonoEngine is destroyed, since a destroyed Unity object tests as
			// false.
			while(MonoEngine)
			{
				if(monoServices.Count > 0)
				{
					//Update
					foreach(KeyValuePair<DefaultMonoServices, IMonoUtilityService> service in monoServices)
					{
						// Each service gets one MoveNext per frame, and its enumerator is then
						// discarded, so code after a service's first yield never runs.
						service.Value.Update(Time.deltaTime).MoveNext();
					}
				}

				yield return null;
			}
		}

		private IEnumerator ProxyCoroutine(object[] coroutineParams)
		{
			var coroutine = (IEnumerator)coroutineParams[0];	

			var delay = (float)coroutineParams[1];

			yield return new WaitForSeconds(delay);

			// Steps the caller's enumerator by hand and yields its Current, so Unity still honours
			// nested yield instructions, and stops early if MonoEngine is gone.
			while(MonoEngine)
			{
				if(coroutine.MoveNext())
				{
					yield return coroutine.Current;
				}
				else
				{
					break;
				}
			}
		}

		#endregion
	}
}
