/// <summary>
/// A friend's score on one level.
/// </summary>
public class FriendScore
{
    public FriendScore(string socialId, int score)
    {
        SocialId = socialId;
        Score = score;
    }

    public string SocialId { get; private set; }

    public int Score { get; private set; }
}
