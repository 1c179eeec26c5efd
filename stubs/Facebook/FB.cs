// Stand-in for the Facebook SDK for Unity 6.x entry point: the global FB class, FBResult and the
// SDK's delegates. No Facebook app is reachable headless, so FB is never logged in: Init answers at
// once, Login, API and AppRequest call back with an FBResult whose Error says why, Logout has no
// session to end.
using System.Collections.Generic;
using Facebook;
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

    public static string UserId { get { return null; } }

    public static string AccessToken { get { return null; } }

    public static bool IsLoggedIn { get { return false; } }

    public static void Init(InitDelegate onInitComplete)
    {
        if (onInitComplete != null) onInitComplete();
    }

    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        Answer(callback, "Facebook login is not available on this device");
    }

    /// <summary>App launches reported for install attribution: counted, nothing is sent.</summary>
    public static int AppActivations { get; private set; }

    public static void ActivateApp() { AppActivations++; }

    /// <summary>Nobody is ever logged in, so there is no session to end.</summary>
    public static void Logout() { }

    public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
    {
        Answer(callback, NotLoggedIn);
    }

    public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
    {
        Answer(callback, NotLoggedIn);
    }

    public static void AppRequest(string message, OGActionType actionType, string objectId, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
    {
        Answer(callback, NotLoggedIn);
    }

    public static void AppRequest(string message, OGActionType actionType, string objectId, string[] to, string data = "", string title = "", FacebookDelegate callback = null)
    {
        Answer(callback, NotLoggedIn);
    }

    static void Answer(FacebookDelegate callback, string error)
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
