/// <summary>
/// Called when a reward video ends; true when it was watched to the end.
/// </summary>
public delegate void RewardVideoCompleteDelegate(bool rewardEarned);

/// <summary>
/// Called with whether a reward video is available.
/// </summary>
public delegate void CheckVideoCompleteDelegate(bool videoAvailable);

/// <summary>
/// A provider of reward videos.
/// </summary>
public interface IVideoAdsManager
{
	bool IsRewardVideoAvailable { get; }

	void PlayRewardVideo(string zone = null, RewardVideoCompleteDelegate completeDelegate = null);
}
