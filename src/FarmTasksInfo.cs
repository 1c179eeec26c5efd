/*
 * Gives quests the coming-soon node, the last unlocked node from user progress, and the local
 * current time.
 */
using System;


public class FarmTasksInfo : IFarmTasksInfo {

	#region Implementation of IFarmTasksInfo

	public int GetComingSoonNode ()
	{
		return LevelDataManager.ComingSoonNodeId;
	}

	public int GetFurthestLevel ()
	{
		
		return UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false);
	}

	public DateTime GetDate() {
		return DateTime.Now;
	}

	#endregion
}
