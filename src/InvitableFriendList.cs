using System.Collections.Generic;

/// <summary>
/// The people the player can invite.
/// </summary>
public class InvitableFriendList : List<InvitableFriendData>
{
}
