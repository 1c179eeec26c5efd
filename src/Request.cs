/// <summary>
/// A social request the player received: a friend asking for an item, or sending one.
/// </summary>
public class Request
{
    public enum RequestActionType
    {
        Ask,
        Send
    }

    /// <summary>
    /// The names are the keys of CYROTOConfig's request item list.
    /// </summary>
    public enum ItemType
    {
        Heart
    }

    public string requestId;
    public RequestActionType actionType;
    public ItemType itemType;
    public string fromSocialId;
}
