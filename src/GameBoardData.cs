/// <summary>
/// Reads a level's board file: LevelData/Boards/NAME.json among the app files.
/// </summary>
public static class GameBoardData
{
    public const string BoardFolder = "LevelData/Boards/";

    /// <summary>The board file as T, or null when the file is missing.</summary>
    public static T LoadFromJsonFile<T>(string levelName)
    {
        return FileManager.LoadJson<T>(BoardFolder + levelName);
    }
}
