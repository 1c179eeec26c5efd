using System.Collections.Generic;
using NorneRel;
using NorneRel.Data;

/// <summary>
/// Holds the player's level progress once Initialize has run (after the data center is ready).
/// </summary>
public class UserProgressHandler
{
	private static UserProgressHandler instance;

	private AdventureData adventureData;

	/// <summary>
	/// Null until Initialize.
	/// </summary>
	public UserProgressController Controller { get; private set; }

	public static UserProgressHandler GetInstance()
	{
		if (instance == null)
		{
			instance = new UserProgressHandler();
		}
		return instance;
	}

	/// <summary>
	/// Also gives the scene manager the world to open when the map is loaded with no level
	/// selected (as at start-up).
	/// </summary>
	public void Initialize(AdventureData adventureData, List<LevelData> levelDataPack)
	{
		this.adventureData = adventureData;
		Controller = new UserProgressController(Services.GetService<IDataCenter>(), levelDataPack);

		M3SceneManager.GetInstance().SetGetLastUnlockedWorldIdCallback(getLastUnlockedWorldId);
	}

	private int getLastUnlockedWorldId()
	{
		int levelId = Controller.GetLastUnlockedNodeId(true);
		return adventureData.Find(chapter => levelId >= chapter.FirstLevelId && levelId <= chapter.LastLevelId).WorldId;
	}
}
