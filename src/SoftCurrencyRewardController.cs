using NorneRel.Data;

/// <summary>
/// Beans earned with level stars: which stars are paid already, and the reward that waits for the
/// player to claim it (RewardPopup).
/// </summary>
public class SoftCurrencyRewardController
{
	private IDataCenter dataCenter;
	private ISoftCurrencyController softCurrencyController;
	private UserDataModule<SoftCurrencyRewardData> rewards;

	public SoftCurrencyRewardController(IDataCenter dataCenter, ISoftCurrencyController softCurrencyController)
	{
		this.dataCenter = dataCenter;
		this.softCurrencyController = softCurrencyController;
	}

	public int LastRewardedAmount
	{
		get { return rewards.Data.LastRewardedAmount; }
	}

	public int Stars
	{
		get { return rewards.Data.Stars; }
	}

	public void Init()
	{
		rewards = new UserDataModule<SoftCurrencyRewardData>(dataCenter);
	}

	public void Reload()
	{
		rewards.Load();
	}

	/// <summary>
	/// Pays the waiting reward in beans.
	/// </summary>
	public void ClaimLastRewardedAmount()
	{
		softCurrencyController.Reward(rewards.Data.LastRewardedAmount);
		rewards.Data.LastRewardedAmount = 0;
		rewards.Data.Stars = 0;
		rewards.Save();
	}

	public int GetRewardedStars(int levelId)
	{
		return levelId <= rewards.Data.RewardedStars.Count ? rewards.Data.RewardedStars[levelId - 1] : 0;
	}

	/// <summary>
	/// Marks the level's stars as paid and adds their beans to the waiting reward.
	/// </summary>
	public void AddReward(int levelId, int stars, int amount)
	{
		while (rewards.Data.RewardedStars.Count < levelId)
		{
			rewards.Data.RewardedStars.Add(0);
		}
		rewards.Data.Stars += stars - rewards.Data.RewardedStars[levelId - 1];
		rewards.Data.RewardedStars[levelId - 1] = stars;
		rewards.Data.LastRewardedAmount += amount;
		rewards.Save();
	}
}
