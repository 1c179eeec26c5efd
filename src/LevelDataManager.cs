using System.Collections.Generic;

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

    public static int GetWorldIdByLevelId(int levelId)
    {
        return adventureData.Find(chapter => levelId >= chapter.FirstLevelId && levelId <= chapter.LastLevelId).WorldId;
    }
}
