using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The level model: every level of the pack, the chapters that group them into worlds, and the
/// level the player picked to play.
/// </summary>
public static class LevelDataManager
{
    public static List<LevelData> levelDataPack = new List<LevelData>();
    public static AdventureData adventureData = new AdventureData();

    static LevelData selectedLevelData;

    /// <summary>
    /// The map node after the last level of the pack.
    /// </summary>
    public static int ComingSoonNodeId { get; private set; }

    public static int ChapterCount
    {
        get { return adventureData.Count; }
    }

    /// <summary>
    /// Reads the pack through the loader; a loader that fails (no pack) throws out of here. No
    /// chapter file exists, so the whole pack makes one chapter in world 1.
    /// </summary>
    public static void Init(Func<List<LevelData>> loader)
    {
        levelDataPack = loader();
        selectedLevelData = null;

        int lastLevelId = levelDataPack.Max(level => level.id);
        adventureData = new AdventureData();
        adventureData.Add(new ChapterData
        {
            ChapterId = 1,
            FirstLevelId = levelDataPack.Min(level => level.id),
            LastLevelId = lastLevelId,
            WorldId = 1
        });

        ComingSoonNodeId = lastLevelId + 1;
    }

    /// <summary>
    /// An id that is not in the pack clears the selection.
    /// </summary>
    public static void SelectLevelById(int levelId)
    {
        selectedLevelData = levelDataPack.Find(level => level.id == levelId);
    }

    public static LevelData GetSelectedLevelData()
    {
        return selectedLevelData;
    }

    /// <summary>
    /// Null for an id that is not in the pack.
    /// </summary>
    public static FCLevelData GetLevelDataById(int levelId)
    {
        return levelDataPack.Find(level => level.id == levelId) as FCLevelData;
    }

    public static int GetWorldIdByLevelId(int levelId)
    {
        return adventureData.Find(chapter => levelId >= chapter.FirstLevelId && levelId <= chapter.LastLevelId).WorldId;
    }
}
