/*
 * Holds an invitable friend's invitation id, name and picture URL, and starts downloading that URL
 * at construction. ProfilePic is set only if the download succeeds.
 */
using UnityEngine;

namespace NorneRel.Social.Facebook
{
  public class FacebookFriendInviteData
  {
    public FacebookFriendInviteData(FacebookSocialNetwork socialNetwork, string invitationId, string name, string picUrl)
    {
      SocialInvitationID = invitationId;
      SocialName = name;
      ProfilePictureUrl = picUrl;
      socialNetwork.GetPictureFromUrl(picUrl, (textureData) => ProfilePic = textureData);
    }

    public string SocialName { get; private set; }

    public Texture2D ProfilePic { get; private set; }

    public string SocialInvitationID { get; private set; }

    public string ProfilePictureUrl { get; private set; }
  }
}
