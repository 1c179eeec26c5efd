using System.Collections.Generic;

/// <summary>
/// Friends' scores grouped per level.
/// </summary>
public class FriendScoreList : List<FriendScoreList.LevelScores>
{
    /// <summary>
    /// The friends' scores on one level.
    /// </summary>
    public class LevelScores
    {
        public LevelScores(int levelId, List<FriendScore> friendScoreList)
        {
            LevelId = levelId;
            FriendScoreList = friendScoreList;
        }

        public int LevelId { get; private set; }

        public List<FriendScore> FriendScoreList { get; private set; }
    }
}
