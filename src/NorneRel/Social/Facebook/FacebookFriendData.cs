/*
 * Holds a friend's id and name and starts the profile picture fetch at construction. ProfilePic
 * stays null until that fetch calls back, which may never happen.
 */
using UnityEngine;

namespace NorneRel.Social.Facebook
{
  public class FacebookFriendData
  {
    public FacebookFriendData(FacebookSocialNetwork socialNetwork, string socialId, string socialName)
    {
      SocialID = socialId;
      SocialName = socialName;
      socialNetwork.GetAccountProfilePicture(socialId, (textureData) => ProfilePic = textureData);
    }

    public string SocialID { get; private set; }

    public string SocialName { get; private set; }

    public Texture2D ProfilePic { get; private set; }
  }
}
