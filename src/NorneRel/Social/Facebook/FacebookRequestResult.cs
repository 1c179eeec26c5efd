/*
 * Immutable result of an app request: the request id plus the recipient ids parsed from its reply.
 */
namespace NorneRel.Social.Facebook
{
  public class FacebookRequestResult
  {
    public FacebookRequestResult(string requestId, string[] friendIds)
    {
      RequestId = requestId;
      FriendIds = friendIds;
    }

    public string RequestId { get; private set; }
    public string[] FriendIds { get; private set; }
  }
}
