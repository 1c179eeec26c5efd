/*
 * Wraps the static FB SDK calls for login, permissions, friend lists, app requests and profile
 * pictures. Every asynchronous outcome is reported through a Completed/Failed event pair rather
 * than a return value. After a successful login, the granted scopes are fetched again from
 * me/permissions. Pictures are looked up first in an in-memory dictionary keyed by a URL-derived
 * key, then in disk storage via UserProfilePicManager, and only then downloaded by a coroutine
 * running on the supplied MonoBehaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace NorneRel.Social.Facebook
{
  public class FacebookSocialNetwork : ISocialData, ISocialLogging
  {
    /// <summary>
    /// These scopes are joined with ", " and sent to FB.Login. ParsePermissions records status only
    /// for names in this list, so AddPermission must be called before Login for a scope to be
    /// requested and tracked.
    /// </summary>
    private List<string> permissions = new List<string>() { "email", "publish_actions", "user_friends" };
    /// <summary>
    /// Granted flag per requested scope. It is filled asynchronously after login and emptied on
    /// every login and logout, so HasPermission answers false until the me/permissions reply has
    /// been parsed.
    /// </summary>
    private Dictionary<string, bool> activePermissions = new Dictionary<string, bool>();
    /// <summary>
    /// Hosts every download and save coroutine started by this class.
    /// </summary>
    private MonoBehaviour engine;

    // Stores profile picture.
    private Dictionary<string, Texture2D> profilePicCache;

    public FacebookSocialNetwork(MonoBehaviour engine)
    {
      this.engine = engine;
      this.profilePicCache = new Dictionary<string, Texture2D>();
    }

    #region Event Handler
    /// <summary>
    /// Handlers run inside SDK callbacks after the request completes. Each raise is null-checked,
    /// so an operation with no subscriber ends silently. The item events pass itemId back so a
    /// handler can tell concurrent requests apart.
    /// </summary>
    public event Action InitComplete;
    public event Action InitFailed;
    public event Action LoginCompleted;
    public event Action LoginFailed;
    public event Action<FacebookRequestResult> InviteCompleted;
    public event Action InviteFailed;
    public event Action<IEnumerable<FacebookFriendData>> GetFriendsDataCompleted;
    public event Action GetFriendsDataFailed;
    public event Action<IEnumerable<FacebookFriendInviteData>> GetInvitiableFriendsDataCompleted;
    public event Action GetInvitiableFriendsDataFailed;
    public event Action<FacebookRequestResult, string> AskItemCompleted;
    public event Action<string> AskItemFailed;
    public event Action<FacebookRequestResult, string> SendItemCompleted;
    public event Action<string> SendItemFailed;

    #endregion

    #region Public Properties
    public string SocialID { get { return FB.UserId; } }

    public string SocialName { get; private set; }

    public string AccessToken { get { return FB.AccessToken; } }

    public Texture2D ProfilePic { get; private set; }

    public bool IsLogin { get { return FB.IsLoggedIn; } }

    #endregion

    #region Private Methods
    /// <summary>
    /// Every Graph call passes through here, so the version path segment is prefixed in one place.
    /// </summary>
    private void APICall(string query, global::Facebook.HttpMethod method, global::Facebook.FacebookDelegate callback = null, Dictionary<string, string> formData = null)
    {
      FB.API("v2.0/" + query, method, callback, formData);
    }

    /// <summary>
    /// Returns null when the text is not a JSON object, because of the as cast.
    /// </summary>
    private Dictionary<string, object> parseString(string jsonString)
    {
      return global::Facebook.MiniJSON.Json.Deserialize(jsonString) as Dictionary<string, object>;
    }

    /// <summary>
    /// Walks the reply's data array and stores whether status is "granted" for each entry whose
    /// permission name is in the requested list. For example,
    /// {"permission":"email","status":"declined"} sets email to false. Entries for scopes never
    /// requested are ignored.
    /// </summary>
    private void ParsePermissions(FBResult response)
    {
      var dict = parseString(response.Text);
      foreach (object permInfo in (List<object>)dict["data"])
      {
        var item = (Dictionary<string, object>)permInfo;
        foreach (var permission in permissions)
        {
          if (item.ContainsKey("permission") && item["permission"].ToString() == permission)
          {
            var granted = item["status"].ToString() == "granted";
            if (!activePermissions.ContainsKey(permission))
              activePermissions.Add(permission, granted);
            else
              activePermissions[permission] = granted;
          }
        }
      }
    }

    /// <summary>
    /// An error reply is dropped, leaving activePermissions unchanged, which is empty right after
    /// login.
    /// </summary>
    private void GetActivePermissions()
    {
      APICall("me/permissions", global::Facebook.HttpMethod.GET, (FBResult result) =>
      {
        if (string.IsNullOrEmpty(result.Error))
          ParsePermissions(result);
      });
    }

    /// <summary>
    /// Convert URL to a clean string to use as file name
    /// </summary>
    private string ConvertUrlToKey(string url)
    {
      string ret = url.Replace("://", "_");
      ret = ret.Replace('/', '_');
      return ret;
    }

    #endregion

    #region Coroutines

    IEnumerator LoadPictureCoroutine(string url, Action<Texture2D> loadedTextureCallback)
    {
      WWW picLink = new WWW(url);
      yield return picLink;

      // On error only a warning is logged and the callback is never invoked, so the caller's
      // texture stays unset.
      if (picLink.error != null)
      {
        Debug.LogWarning("Error on getting image from: " + url);
      }
      else if (picLink.isDone)
      {
        string cacheFileName = ConvertUrlToKey(url);

        if (this.profilePicCache.ContainsKey(cacheFileName))
        {
          this.profilePicCache[cacheFileName] = picLink.texture;
        }
        else
        {
          this.profilePicCache.Add(cacheFileName, picLink.texture);
        }

        // The save runs as its own coroutine, so the callback below does not wait for it.
        this.engine.StartCoroutine(UserProfilePicManager.SavePicture(cacheFileName, picLink.texture));

        if (loadedTextureCallback != null)
        {
          loadedTextureCallback(picLink.texture);
        }
      }
    }

    private bool CheckCancelled(IDictionary dictionaryResult)
    {
      // Only a true "cancelled" value counts. bool.Parse accepts "True" or "true" and throws on
      // non-boolean text.
      return dictionaryResult.Contains("cancelled") && bool.Parse(dictionaryResult["cancelled"].ToString());
    }

    /// <summary>
    /// Counts no error, or an error naming an unknown host or offline state, as a valid session,
    /// and logs any error. Callers also require an empty Error, so in their checks any error still
    /// raises the failed event.
    /// </summary>
    private bool isSessionValidByFBResult(FBResult result)
    {
      if (!String.IsNullOrEmpty(result.Error))
      {
        Debug.Log("[FacebookHelper] isSessionValidByFBResult Error " + result.Error);
      }

      return (string.IsNullOrEmpty(result.Error)) ||
        (result.Error.Contains("java.net.UnknownHostException")) ||
        (result.Error.Contains("offline"));
    }
    #endregion

    #region Public Methods
    public void AddPermission(string permission)
    {
      this.permissions.Add(permission);
    }

    public bool HasPermission(string permission)
    {
      // Unknown scopes and scopes not yet loaded both read as not granted.
      return activePermissions.ContainsKey(permission) && activePermissions[permission];
    }

    public void GetPictureFromUrl(string url, Action<Texture2D> textureCallback)
    {
      // Always downloads. The caches are written afterwards but are not read on this path.
      this.engine.StartCoroutine(LoadPictureCoroutine(url, textureCallback));
    }

    public void GetAccountProfilePicture(string socialId, Action<Texture2D> textureCallback)
    {
      // The configured URL template is filled with the id and the configured size. The derived key
      // is shared by the memory and disk caches.
      int picSize = CYROTOConfig.inst.FacebookProfileSize;
      string url = string.Format(CYROTOConfig.inst.FacebookPictureURL, socialId, picSize.ToString());
      string cacheFileName = ConvertUrlToKey(url);

      // A memory hit calls back synchronously, before this method returns.
      if (this.profilePicCache.ContainsKey(cacheFileName) && this.profilePicCache[cacheFileName] != null)
      {
        if (textureCallback != null)
        {
          textureCallback(this.profilePicCache[cacheFileName]);
        }
      }
      else
      {
        Texture2D picTexture = UserProfilePicManager.LoadPicture(cacheFileName) as Texture2D;

        // The disk copy is used only when it exists, is not flagged for refresh and is wider than
        // 50 pixels. A stored image exactly 50 pixels wide, for instance, is downloaded again.
        if (picTexture == null || UserProfilePicManager.IsFBImageNeededUpdate(cacheFileName) || picTexture.width <= 50)
        {
          this.engine.StartCoroutine(LoadPictureCoroutine(url, textureCallback));
        }
        else if (textureCallback != null)
        {
          textureCallback(picTexture);
        }
      }
    }

    public void Init()
    {
      FB.Init(() =>
      {
        if (InitComplete != null)
          InitComplete();
      });
    }

    public void Login()
    {
      // When already logged in, returns without raising LoginCompleted or LoginFailed.
      if (IsLogin)
        return;

      FB.Login(string.Join(", ", permissions.ToArray()), (FBResult result) =>
      {
        // Failure means either an error or a reply after which the SDK still reports being logged
        // out.
        if (result.Error != null || !FB.IsLoggedIn)
        {
          if (LoginFailed != null)
            LoginFailed();
        }
        else
        {
          // LoginCompleted runs before permissions are fetched again, so HasPermission inside its
          // handlers returns false for every scope.
          if (LoginCompleted != null)
            LoginCompleted();

          // Reload permissions after login.
          activePermissions.Clear();
          GetActivePermissions();
        }
      });
    }

    public void Logout()
    {
      FB.Logout();
      activePermissions.Clear();
    }

    public void GetFreindsData()
    {
      APICall("me/friends", global::Facebook.HttpMethod.GET, (FBResult result) =>
      {
        // Success needs no error and a non-empty body; anything else raises GetFriendsDataFailed.
        var isSuccess = string.IsNullOrEmpty(result.Error) && !string.IsNullOrEmpty(result.Text);
        if (isSuccess)
        {
          var jsonData = global::Facebook.MiniJSON.Json.Deserialize(result.Text);
          var dictionaryResult = jsonData as IDictionary;
          var friendsData = new List<FacebookFriendData>();
          foreach (IDictionary friendItem in ((IList)dictionaryResult["data"]))
          {
            // Each FacebookFriendData starts its own picture fetch, so pictures may still be
            // loading when the completed event fires.
            friendsData.Add(new FacebookFriendData(this, friendItem["id"].ToString(), friendItem["name"].ToString()));
          }

          if (GetFriendsDataCompleted != null)
            GetFriendsDataCompleted(friendsData.ToArray());
        }
        else
        {
          if (GetFriendsDataFailed != null)
            GetFriendsDataFailed();
        }
      });
    }

    public void GetInvitiableFriendsData()
    {
      var fbImageSizeParams = CYROTOConfig.inst.FacebookProfileSize.ToString();
      // Requests the name and a picture with width and height both equal to the configured size.
      // The picture comes back nested as picture.data.url.
      APICall(string.Format("me/invitable_friends?fields=picture.width({0}).height({0}),name", fbImageSizeParams), global::Facebook.HttpMethod.GET, (FBResult result) =>
      {
        var isSuccess = string.IsNullOrEmpty(result.Error) && !string.IsNullOrEmpty(result.Text);
        if (isSuccess)
        {
          var jsonData = global::Facebook.MiniJSON.Json.Deserialize(result.Text);
          var dictionaryResult = jsonData as IDictionary;
          var invitationData = new List<FacebookFriendInviteData>();
          foreach (IDictionary friendItem in ((IList)dictionaryResult["data"]))
          {
            // The entry's id is stored as the invitation id, and the URL is read through the
            // nested picture and data objects.
            invitationData.Add(new FacebookFriendInviteData(this, friendItem["id"].ToString(), friendItem["name"].ToString(), ((friendItem["picture"] as IDictionary)["data"] as IDictionary)["url"].ToString()));
          }

          if (GetInvitiableFriendsDataCompleted != null)
            GetInvitiableFriendsDataCompleted(invitationData.ToArray());
        }
        else
        {
          if (GetInvitiableFriendsDataFailed != null)
            GetInvitiableFriendsDataFailed();
        }
      });
    }

    public void InviteFriends(string message, string[] ids, string title)
    {
      // The reply must hold a request id and must not be cancelled; otherwise InviteFailed is
      // raised.
      FB.AppRequest(message, ids, null, null, null, "", title, (FBResult result) =>
      {
        if (!isSessionValidByFBResult(result) ||
          !string.IsNullOrEmpty(result.Error))
        {
          if (InviteFailed != null)
            InviteFailed();
          return;
        }

        var jsonData = global::Facebook.MiniJSON.Json.Deserialize(result.Text);
        var dictionaryResult = jsonData as IDictionary;
        if ((dictionaryResult.Contains("request") == false) || CheckCancelled(dictionaryResult))
        {
          if (InviteFailed != null)
            InviteFailed();
          return;
        }

        // The to list is copied into a string array. A reply with request r1 and to [a, b] yields
        // RequestId r1 and FriendIds [a, b].
        string requestId = dictionaryResult["request"].ToString();
        var toList = dictionaryResult["to"] as IList;
        string[] toArray = new string[toList.Count];
        toList.CopyTo(toArray, 0);

        FacebookRequestResult inviteResult = new FacebookRequestResult(requestId, toArray);

        if (InviteCompleted != null)
          InviteCompleted(inviteResult);
      });
    }

    public void AskItem(string message, string title, string itemId)
    {
      // An ask-for request about itemId with no preset recipients. The reply is parsed the same
      // way as an invite, and both events carry itemId.
      FB.AppRequest(message, global::Facebook.OGActionType.AskFor, itemId, null, null, null, "", title, (FBResult result) =>
      {
        if (!isSessionValidByFBResult(result) ||
          !string.IsNullOrEmpty(result.Error))
        {
          if (AskItemFailed != null)
            AskItemFailed(itemId);
          return;
        }

        object jsonData = global::Facebook.MiniJSON.Json.Deserialize(result.Text);
        IDictionary dictionaryResult = jsonData as IDictionary;

        if ((dictionaryResult.Contains("request") == false) ||
          CheckCancelled(dictionaryResult))
        {
          if (AskItemFailed != null)
            AskItemFailed(itemId);
          return;
        }
        string requestId = dictionaryResult["request"].ToString();
        IList toList = dictionaryResult["to"] as IList;
        string[] toArray = new string[toList.Count];
        toList.CopyTo(toArray, 0);

        var inviteResult = new FacebookRequestResult(requestId, toArray);

        if (AskItemCompleted != null)
          AskItemCompleted(inviteResult, itemId);
      });
    }

    public void SendItem(string message, string[] to, string title, string itemId)
    {
      // A send request about itemId to the given recipients, parsed the same way as AskItem.
      FB.AppRequest(message, global::Facebook.OGActionType.Send, itemId, to, "", title, (FBResult result) =>
      {
        if (!isSessionValidByFBResult(result) ||
          !string.IsNullOrEmpty(result.Error))
        {
          if (SendItemFailed != null)
            SendItemFailed(itemId);
          return;
        }

        object jsonData = global::Facebook.MiniJSON.Json.Deserialize(result.Text);
        IDictionary dictionaryResult = jsonData as IDictionary;

        if ((dictionaryResult.Contains("request") == false) ||
          CheckCancelled(dictionaryResult))
        {
          if (SendItemFailed != null)
            SendItemFailed(itemId);
          return;
        }
        string requestId = dictionaryResult["request"].ToString();
        IList toList = dictionaryResult["to"] as IList;
        string[] toArray = new string[toList.Count];
        toList.CopyTo(toArray, 0);

        var inviteResult = new FacebookRequestResult(requestId, toArray);

        if (SendItemCompleted != null)
          SendItemCompleted(inviteResult, itemId);
      });
    }
    #endregion
  }
}
