// Stand-in for the Facebook SDK for Unity 6.x entry point: the global FB class, FBResult and the
// SDK's delegates. Facebook is a sign-in service not reachable headless, so the stand-in answers
// from its own social graph (SocialGraph): Login logs the graph's user in at once, with a token
// the game's server stand-in takes for its Facebook login ("<user id>|<session>"), and Logout logs
// out. API answers me/permissions (those the login asked for), me/friends, me/invitable_friends
// (with the blank picture) and me/apprequests (the requests sent to the user); a DELETE of a
// request id removes it. AppRequest adds the requests the game sends to the graph (an ask goes
// to every friend, as if the player picked them all) and answers {"request", "to"}. Without a
// login every call answers with an error.
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate(FBResult result);

    public enum HttpMethod { GET, DELETE }

    public enum OGActionType { AskFor, Send }
}

public class FBResult
{
    public FBResult(string text, string error = null)
    {
        Text = text;
        Error = error;
    }

    public string Text { get; private set; }

    public string Error { get; private set; }
}

public static class FB
{
    const string NotLoggedIn = "Not logged in to Facebook";

    static bool loggedIn;
    static int session;
    static string[] grantedPermissions = new string[0];

    static SocialGraph Graph { get { return SocialGraph.Current; } }

    public static string UserId { get { return loggedIn ? Graph.me.id : null; } }

    public static string AccessToken { get { return loggedIn ? Graph.me.id + "|session" + session : null; } }

    public static bool IsLoggedIn { get { return loggedIn; } }

    public static void Init(InitDelegate onInitComplete)
    {
        if (onInitComplete != null) onInitComplete();
    }

    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        loggedIn = true;
        session++;
        grantedPermissions = scope.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        Answer(callback, new { is_logged_in = true, user_id = UserId, access_token = AccessToken });
    }

    /// <summary>App launches reported for install attribution: counted, nothing is sent.</summary>
    public static int AppActivations { get; private set; }

    public static void ActivateApp() { AppActivations++; }

    public static void Logout()
    {
        loggedIn = false;
        grantedPermissions = new string[0];
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
    {
        string path = query.StartsWith("v2.0/") ? query.Substring(5) : query;
        path = path.Split('?')[0];
        if (!loggedIn)
        {
            Fail(callback, NotLoggedIn);
        }
        else if (method == HttpMethod.DELETE)
        {
            int removed = Graph.requests.RemoveAll(request => request.id == path && request.to == Graph.me.id);
            if (removed == 0) Fail(callback, "Unknown request " + path);
            else Answer(callback, new { success = true });
        }
        else if (path == "me/permissions")
        {
            Answer(callback, new { data = grantedPermissions.Select(permission => new { permission, status = "granted" }) });
        }
        else if (path == "me/friends")
        {
            Answer(callback, new { data = Graph.friends.Select(friend => new { friend.id, friend.name }) });
        }
        else if (path == "me/invitable_friends")
        {
            string picture = SocialGraph.PictureUrl;
            Answer(callback, new { data = Graph.invitable.Select(person => new { person.id, person.name, picture = new { data = new { url = picture } } }) });
        }
        else if (path == "me/apprequests")
        {
            Answer(callback, new
            {
                data = Graph.requests.Where(request => request.to == Graph.me.id).Select(request => new
                {
                    request.id, request.message, request.action_type,
                    from = new { id = request.from, name = Graph.friends.Where(friend => friend.id == request.from).Select(friend => friend.name).FirstOrDefault() },
                    @object = new { id = request.@object }
                })
            });
        }
        else
        {
            Fail(callback, "Unknown path " + path);
        }
    }

    /// <summary>An invite to the given people.</summary>
    public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
    {
        Send(null, null, message, to ?? new string[0], callback);
    }

    /// <summary>An item request whose recipients the player picks: the stand-in picks every friend.</summary>
    public static void AppRequest(string message, OGActionType actionType, string objectId, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
    {
        Send(actionType, objectId, message, Graph.friends.Select(friend => friend.id).ToArray(), callback);
    }

    public static void AppRequest(string message, OGActionType actionType, string objectId, string[] to, string data = "", string title = "", FacebookDelegate callback = null)
    {
        Send(actionType, objectId, message, to, callback);
    }

    static void Send(OGActionType? actionType, string objectId, string message, string[] to, FacebookDelegate callback)
    {
        if (!loggedIn || to.Length == 0)
        {
            Fail(callback, loggedIn ? "No recipients" : NotLoggedIn);
            return;
        }
        string type = actionType == null ? "invite" : actionType == OGActionType.AskFor ? "askfor" : "send";
        Answer(callback, new { request = Graph.Send(type, objectId, message, to), to });
    }

    static void Answer(FacebookDelegate callback, object answer)
    {
        if (callback != null) callback(new FBResult(JsonConvert.SerializeObject(answer)));
    }

    static void Fail(FacebookDelegate callback, string error)
    {
        if (callback != null) callback(new FBResult(null, error));
    }

    /// <summary>Base of the per-platform loaders (src/Facebook/IOSFacebookLoader.cs), which name the
    /// platform's IFacebook component.</summary>
    public abstract class CompiledFacebookLoader : MonoBehaviour
    {
        protected abstract IFacebook fb { get; }
    }
}
