using System.Collections.Generic;

/// <summary>
/// Stars already paid out in beans, per level (indexed by level id - 1), and the reward waiting
/// to be claimed.
/// </summary>
public class SoftCurrencyRewardData : IUserData
{
	public List<int> RewardedStars = new List<int>();
	public int LastRewardedAmount;
	/// <summary>
	/// Stars that the waiting reward pays for.
	/// </summary>
	public int Stars;

	public void GenerateDefaultData()
	{
		RewardedStars = new List<int>();
		LastRewardedAmount = 0;
		Stars = 0;
	}
}
