using System.Collections.Generic;

/// <summary>
/// The player's hearts and boosters.
/// </summary>
public class UserItemData : IUserData
{
	public int Hearts;
	/// <summary>
	/// UTC ticks at which the heart now regenerating started to regenerate.
	/// </summary>
	public long HeartRegenerationStart;
	/// <summary>
	/// Names of the boosters the player owns (CYROTOConfig.PlusMaxHeartBoosterName adds slots).
	/// </summary>
	public List<string> Boosters = new List<string>();

	/// <summary>
	/// A new player starts with every default heart slot filled.
	/// </summary>
	public void GenerateDefaultData()
	{
		Hearts = CYROTOConfig.inst.DefaultHeartSlot;
		HeartRegenerationStart = 0;
		Boosters = new List<string>();
	}
}
