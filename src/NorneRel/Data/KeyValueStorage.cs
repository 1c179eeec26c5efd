/*
 * Store whose Deserialize writes every pair of a dictionary in, overwriting existing keys and
 * adding new ones; null or empty input logs a warning, returns false and leaves the store
 * unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NorneRel.Data
{
	public class KeyValueStorage : KeyValueStorageAbstract
	{
		public KeyValueStorage() {}
		
		public override bool Deserialize (Dictionary<string, string> data)
		{
			if( data != null && data.Count > 0 ) {
				foreach( KeyValuePair<string, string> pair in data ) {
					if( !Set(pair.Key, pair.Value) ) {
						Add(pair.Key, pair.Value);
					}
				}
				
				return true;
			}
			
			Debug.LogWarning("KeyValueStorage.deserialize | Something went wrong with deserializing");
			return false;
		}
	}
}
