using System;
using System.Collections.Generic;
using NorneRel.Data;

/// <summary>
/// Unlocks, high scores and stars of the levels, kept in the data center.
/// </summary>
public class UserProgressController
{
	private UserDataModule<UserProgressData> progress;
	private List<LevelData> levelDataPack;

	public UserProgressController(IDataCenter dataCenter, List<LevelData> levelDataPack)
	{
		this.levelDataPack = levelDataPack;
		this.progress = new UserDataModule<UserProgressData>(dataCenter);
	}

	/// <summary>
	/// Once the last level is cleared this is the coming-soon node, unless it is excluded.
	/// </summary>
	public int GetLastUnlockedNodeId(bool excludeComingSoonNode = false)
	{
		int nodeId = progress.Data.LastUnlockedNodeId;
		return excludeComingSoonNode ? Math.Min(nodeId, LevelDataManager.ComingSoonNodeId - 1) : nodeId;
	}

	public bool IsNodeUnlocked(int nodeId)
	{
		return nodeId >= 1 && nodeId <= progress.Data.LastUnlockedNodeId;
	}

	public int GetLevelHighScore(int levelId)
	{
		return getLevelValue(progress.Data.HighScores, levelId);
	}

	public int GetLevelPlayCount(int levelId)
	{
		return getLevelValue(progress.Data.PlayCounts, levelId);
	}

	/// <summary>
	/// One star per score target of the level that the high score reaches, and at least one for a
	/// won level; none before a win.
	/// </summary>
	public int GetLevelStar(int levelId)
	{
		if (GetLevelPlayCount(levelId) == 0)
		{
			return 0;
		}

		int highScore = GetLevelHighScore(levelId);
		LevelData levelData = levelDataPack.Find(level => level.id == levelId);
		int reached = levelData == null || levelData.scoreTarget == null ? 0 : levelData.scoreTarget.FindAll(target => highScore >= target).Count;
		return Math.Max(1, reached);
	}

	/// <summary>
	/// Records a win: the score replaces a lower high score (any high score when overwrite is
	/// set), the win is counted, and beans for new stars are worked out.
	/// </summary>
	public void SetLevelHighScore(int levelId, int score, bool overwrite)
	{
		if (overwrite || score > GetLevelHighScore(levelId))
		{
			setLevelValue(progress.Data.HighScores, levelId, score);
		}
		setLevelValue(progress.Data.PlayCounts, levelId, GetLevelPlayCount(levelId) + 1);
		progress.Save();

		SoftCurrencyRewardCalculator.CalculateMissingSoftCurrency(false);
	}

	public void UnlockNextLevel(int levelId)
	{
		unlockUpTo(levelId + 1);
	}

	/// <summary>
	/// Unlocks every level of the pack, not the coming-soon node.
	/// </summary>
	public void UnlockAllLevel()
	{
		unlockUpTo(LevelDataManager.ComingSoonNodeId - 1);
	}

	public void UnlockAllLevelToLevelId(int levelId)
	{
		unlockUpTo(levelId);
	}

	/// <summary>
	/// Unlocks never go back, nor past the coming-soon node.
	/// </summary>
	private void unlockUpTo(int nodeId)
	{
		nodeId = Math.Min(nodeId, LevelDataManager.ComingSoonNodeId);
		if (nodeId > progress.Data.LastUnlockedNodeId)
		{
			progress.Data.LastUnlockedNodeId = nodeId;
			progress.Save();
		}
	}

	private static int getLevelValue(List<int> values, int levelId)
	{
		return levelId >= 1 && levelId <= values.Count ? values[levelId - 1] : 0;
	}

	private static void setLevelValue(List<int> values, int levelId, int value)
	{
		while (values.Count < levelId)
		{
			values.Add(0);
		}
		values[levelId - 1] = value;
	}
}
