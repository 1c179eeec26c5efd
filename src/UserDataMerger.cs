using System;
using System.Collections.Generic;
using System.Reflection;
using NorneRel.Data;

/// <summary>
/// Merges the game's player data keeping the furthest progress, field by field, as PUBListMerger
/// does for power-ups: the higher of each number, the higher of each per-level number, and every
/// booster either side owns. What goes down when it is spent or claimed (SpentFields) is taken
/// from the local side, the device's own current data, so it never comes back from the other copy.
/// The merge is written into the remote data; if either side is null the other is returned whole.
/// </summary>
public class UserDataMerger<T> : DataMergerAbstract<T> where T : IUserData, new()
{
	/// <summary>
	/// Beans, hearts with the start of the heart now regenerating, and the reward waiting to be claimed.
	/// </summary>
	private static readonly string[] SpentFields = { "Amount", "Hearts", "HeartRegenerationStart", "LastRewardedAmount", "Stars" };

	protected override T ProcessMerge(T localValue, T remoteValue)
	{
		if (localValue == null)
		{
			return remoteValue;
		}

		if (remoteValue == null)
		{
			return localValue;
		}

		foreach (FieldInfo field in typeof(T).GetFields())
		{
			object local = field.GetValue(localValue);
			object remote = field.GetValue(remoteValue);
			if (Array.IndexOf(SpentFields, field.Name) >= 0)
			{
				field.SetValue(remoteValue, local);
			}
			else if (local is int)
			{
				field.SetValue(remoteValue, Math.Max((int)local, (int)remote));
			}
			else if (local is long)
			{
				field.SetValue(remoteValue, Math.Max((long)local, (long)remote));
			}
			else if (local is List<int>)
			{
				List<int> localList = (List<int>)local, remoteList = (List<int>)remote;
				for (int i = 0; i < localList.Count; ++i)
				{
					if (i < remoteList.Count)
					{
						remoteList[i] = Math.Max(localList[i], remoteList[i]);
					}
					else
					{
						remoteList.Add(localList[i]);
					}
				}
			}
			else if (local is List<string>)
			{
				foreach (string name in (List<string>)local)
				{
					if (!((List<string>)remote).Contains(name))
					{
						((List<string>)remote).Add(name);
					}
				}
			}
		}

		return remoteValue;
	}
}
