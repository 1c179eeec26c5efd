/// <summary>
/// One social friend of the player.
/// </summary>
public class FriendData
{
    public FriendData(string socialId, string name)
    {
        SocialId = socialId;
        Name = name;
    }

    public string SocialId { get; private set; }

    public string Name { get; private set; }
}
