/*
 * Unity component that survives scene loads, forwards application focus changes to an assigned
 * callback and stops its coroutines when destroyed.
 */
using System;
using UnityEngine;

namespace NorneRel.Utilities.Mono
{
	public class MonoUtilityGameObject : MonoBehaviour 
	{
		public Action<bool> OnApplicationFocusCallback;

		void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}

		void OnApplicationFocus(bool focusStatus)
		{
			if(OnApplicationFocusCallback != null)
			{
				OnApplicationFocusCallback(focusStatus);
			}
		}

		void OnDestroy()
		{
			StopAllCoroutines();
		}
	}
}
