using System;

/// <summary>
/// What the daily farm tasks need to know about the player and the day.
/// </summary>
public interface IFarmTasksInfo
{
	int GetComingSoonNode();

	int GetFurthestLevel();

	DateTime GetDate();
}
