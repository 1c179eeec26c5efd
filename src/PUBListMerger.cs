/*
 * Merges local and remote power-up lists. If one side is null the other is returned. Local takes
 * the remote active index when its own is -1. Each entry is unlocked if either side is, and takes
 * the higher level.
 */
using System;
using NorneRel;
using NorneRel.Data;

public class PUBListMerger : DataMergerAbstract<PUBList>
{
	protected override  PUBList ProcessMerge(PUBList localValue, PUBList remoteValue)
	{
		if (localValue == null)
		{
			return remoteValue;
		}
		
		if (remoteValue == null)
		{
			return localValue;
		}

		if (localValue.ActivePUBIndex == -1)
		{
			localValue.ActivePUBIndex = remoteValue.ActivePUBIndex;
		}		
	
		// Indexes remote by the local count, so remote needs at least as many entries.
		for (int i = 0; i < localValue.AllPUBS.Count; ++i)
		{
			if (localValue[i].Locked == true && remoteValue[i].Locked == false)
			{
				localValue[i].Unlock();
			}

			int newLevel = Math.Max(localValue[i].Level,remoteValue[i].Level);
			localValue[i].Level = newLevel;
		}
		
		return localValue;
	}
}
