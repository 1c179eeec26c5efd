/// <summary>
/// Works out the beans owed for level stars not paid yet. The n-th star of a level pays n * 100
/// beans, so one to three stars pay 100, 300 and 600 in all.
/// </summary>
public static class SoftCurrencyRewardCalculator
{
	private const int BEANS_PER_STAR_NUMBER = 100;

	/// <summary>
	/// Set when the player earns beans for the first time, so the map explains them once.
	/// </summary>
	public static bool ShowPopup { get; set; }

	/// <summary>
	/// Adds the owed beans to the waiting reward. Unless forced, nothing is added while a reward
	/// still waits to be claimed, so the popup shows one level's stars.
	/// </summary>
	public static void CalculateMissingSoftCurrency(bool force)
	{
		SoftCurrencyRewardController rewardController = FarmCubes.getInstance().SoftRewardController;
		UserProgressController progressController = UserProgressHandler.GetInstance().Controller;
		if (!force && rewardController.LastRewardedAmount > 0)
		{
			return;
		}

		int starsPaidBefore = 0;
		int amount = 0;
		foreach (LevelData level in LevelDataManager.levelDataPack)
		{
			int rewardedStars = rewardController.GetRewardedStars(level.id);
			int stars = progressController.GetLevelStar(level.id);
			starsPaidBefore += rewardedStars;
			if (stars > rewardedStars)
			{
				int levelAmount = 0;
				for (int star = rewardedStars + 1; star <= stars; star++)
				{
					levelAmount += star * BEANS_PER_STAR_NUMBER;
				}
				rewardController.AddReward(level.id, stars, levelAmount);
				amount += levelAmount;
			}
		}

		if (amount > 0 && starsPaidBefore == 0)
		{
			ShowPopup = true;
		}
	}
}
