using System.Collections.Generic;

/// <summary>
/// The player's social friends.
/// </summary>
public class FriendDataList : List<FriendData>
{
}
