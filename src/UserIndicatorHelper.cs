using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts the player's and the friends' markers on the map's level nodes, using the marker prefabs
/// of the FarmCubesMapScene beside it. A friend stands on the node after the highest level the
/// friend has scored on.
/// </summary>
public class UserIndicatorHelper : MonoBehaviour
{
    /// <summary>
    /// The friends found by the last HasFriendSocialIdAtSpecificLevel.
    /// </summary>
    private List<string> friendsAtLevel = new List<string>();

    public Transform CreateUserIndicator(Transform levelNode)
    {
        GameObject indicator = Instantiate(GetComponent<FarmCubesMapScene>().UserIndicatorPrefab) as GameObject;
        return placeOnNode(indicator.transform, levelNode);
    }

    public Transform CreateFriendIndicator(Transform levelNode)
    {
        Transform indicator = Instantiate(GetComponent<FarmCubesMapScene>().FriendIndPrefab) as Transform;
        return placeOnNode(indicator, levelNode);
    }

    public void DisplayUserIndicatorPicture(string socialId, Transform indicator)
    {
        indicator.GetComponentInChildren<UserIndicator>().Init(socialId, UserIndicator.IndicatorType.User);
    }

    public void DisplayDefaultUserIndicatorPicture(Transform indicator)
    {
        indicator.GetComponentInChildren<UserIndicator>().enableDefaultPictureForUserIndicator();
    }

    /// <summary>
    /// Shows the pictures of the friends found by the last HasFriendSocialIdAtSpecificLevel, one
    /// per picture holder of the marker.
    /// </summary>
    public void DisplayFriendIndicator(Transform indicator)
    {
        UserIndicator[] pictures = indicator.GetComponentsInChildren<UserIndicator>(true);
        for (int i = 0; i < pictures.Length && i < friendsAtLevel.Count; i++)
        {
            pictures[i].Init(friendsAtLevel[i], UserIndicator.IndicatorType.Friend);
        }
    }

    public bool HasFriendSocialIdAtSpecificLevel(int level)
    {
        Dictionary<string, int> highestScoredLevel = new Dictionary<string, int>();
        foreach (var levelScores in CYROTO.FriendStore.GetFriendScoreList())
        {
            foreach (FriendScore friendScore in levelScores.FriendScoreList)
            {
                int highest;
                if (friendScore.Score > 0 && (!highestScoredLevel.TryGetValue(friendScore.SocialId, out highest) || levelScores.LevelId > highest))
                {
                    highestScoredLevel[friendScore.SocialId] = levelScores.LevelId;
                }
            }
        }

        friendsAtLevel.Clear();
        foreach (KeyValuePair<string, int> friend in highestScoredLevel)
        {
            if (friend.Value + 1 == level)
            {
                friendsAtLevel.Add(friend.Key);
            }
        }
        return friendsAtLevel.Count > 0;
    }

    /// <summary>
    /// How many friends stand on the level last asked about.
    /// </summary>
    public int checkNumberOfFriends()
    {
        return friendsAtLevel.Count;
    }

    private Transform placeOnNode(Transform indicator, Transform levelNode)
    {
        indicator.parent = levelNode;
        indicator.position = levelNode.position;
        return indicator;
    }
}
