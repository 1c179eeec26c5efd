/// <summary>
/// One person the player can invite; InvitationId is an invitation token, not a user id.
/// </summary>
public class InvitableFriendData
{
    public InvitableFriendData(string invitationId, string name, string profilePictureUrl)
    {
        InvitationId = invitationId;
        Name = name;
        ProfilePictureUrl = profilePictureUrl;
    }

    public string InvitationId { get; private set; }

    public string Name { get; private set; }

    public string ProfilePictureUrl { get; private set; }
}
