namespace NorneRel.Social
{
    /// <summary>
    /// The player's social friends, those who can be invited, and the friends' scores per level.
    /// The lists are empty while nobody is logged in to the social network.
    /// </summary>
    public interface IFriendStore
    {
        FriendDataList GetFriendList();

        InvitableFriendList GetInvitableFriendList();

        FriendScoreList GetFriendScoreList();

        /// <summary>
        /// Null when that id is not a friend.
        /// </summary>
        FriendData GetFriendDataBySocialId(string socialId);
    }
}
