using System.Collections.Generic;

/// <summary>
/// The player's level progress. Per-level lists are indexed by level id - 1.
/// </summary>
public class UserProgressData : IUserData
{
	/// <summary>
	/// Levels unlock in order, so every node up to this one is unlocked.
	/// </summary>
	public int LastUnlockedNodeId = 1;
	public List<int> HighScores = new List<int>();
	/// <summary>
	/// Wins recorded per level.
	/// </summary>
	public List<int> PlayCounts = new List<int>();

	/// <summary>
	/// A new player has level 1 unlocked and nothing played.
	/// </summary>
	public void GenerateDefaultData()
	{
		LastUnlockedNodeId = 1;
		HighScores = new List<int>();
		PlayCounts = new List<int>();
	}
}
