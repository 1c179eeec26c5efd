using System;

/// <summary>
/// The tutorial of a level, kept in its board file: the Resources paths of the step prefabs (each
/// carrying a TutorialSegment), in play order, and of the narrator shown beside them.
/// </summary>
[Serializable]
public class FarmTutorialData
{
    public string[] segmentPrefabs;
    public string narratorPrefab;
}
