/*
 * Dictionary-backed string store where Add inserts only new keys and Set overwrites only existing
 * ones, each returning false otherwise, so callers pair them as an insert-or-overwrite. Get gives
 * null for a missing key, and Dispose empties the dictionary and drops it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NorneRel.Data
{
	public abstract class KeyValueStorageAbstract : IKeyValueStorage
	{
		protected Dictionary<string, string> kvDataStore;

		protected string delimiter = "-";
		
		public KeyValueStorageAbstract() {
			kvDataStore = new Dictionary<string, string>();
		}

		public virtual void Dispose()
		{
			if( kvDataStore != null ) {
				kvDataStore.Clear();
			}
			kvDataStore = null;
		}

		public virtual bool Add(string key, string value)
		{
			if( Contains(key) ) {
				Debug.LogWarning("KeyValueStorageAbstract.add | Key '" + key + "' already exists");
				return false;
			}
			
			kvDataStore.Add(key, value);
			return true;
		}
		
		public virtual string Get(string key)
		{
			if( Contains(key) ) {
				return kvDataStore[key];
			}
			
			return null;
		}

		public virtual bool Set(string key, string value)
		{
			if( !Contains(key) ) {
				return false;
			}
			
			kvDataStore[key] = value;
			return true;
		}
		
		public virtual bool Contains(string key)
		{
			return kvDataStore.ContainsKey(key);
		}
		
		public virtual bool Deserialize(Dictionary<string, string> data)
		{
			throw new System.NotImplementedException();
		}
		
		public IEnumerable<string> GetKeys()
		{
			// The live key collection; changing the store while enumerating it throws.
			return kvDataStore.Keys;
		}
	}
}
