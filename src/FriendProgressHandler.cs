using NorneRel;
using NorneRel.Social;

/// <summary>
/// Fetches how far the player's friends are: the social rankings of every level, which give the
/// friends' scores shown on the map. Needs a login and the leaderboards service.
/// </summary>
public class FriendProgressHandler
{
	private static FriendProgressHandler instance;

	public static FriendProgressHandler GetInstance()
	{
		if (instance == null)
		{
			instance = new FriendProgressHandler();
		}
		return instance;
	}

	/// <summary>
	/// Asks for every level's ranking, long enough for all friends and the player. Does nothing
	/// while no leaderboards service is registered.
	/// </summary>
	public void Initialize()
	{
		ILeaderboardsManager leaderboards = Services.GetService<ILeaderboardsManager>();
		if (leaderboards != null)
		{
			int levelCount = LevelDataManager.ComingSoonNodeId - 1;
			leaderboards.RefreshRankings(0, levelCount, CYROTO.FriendStore.GetFriendList().Count + 1);
		}
	}
}
