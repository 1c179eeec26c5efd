// Stand-in for the game's server, the one the config's Game address names (endpoints as the code
// calls them: shared/notes/backend.md): a small HTTP server on 127.0.0.1, on a free port, that
// keeps its accounts and their data in memory for its run and answers from what it was sent.
// Device login gives the device's account (a new one for an unknown device); Facebook login gives
// the account of the Facebook user the token names (its text up to the first '|', or all of it),
// linking that user to the device's account the first time; the player's data is a flat map of
// strings under a revision that each push raises, and a push at another revision answers
// StaleRevision with the current data; gold reports are kept. Calls under /users/{id} need that
// user's unexpired token and get a 401 without it. GET / is the page the connectivity check opens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class BackendServer
{
    public class Account
    {
        public int UserId;
        public string DeviceId;
        public string FacebookId;
        public string Token;
        public DateTime TokenExpiry;
        public Dictionary<string, string> Data = new Dictionary<string, string>();
        public int Revision;
        public List<JObject> GoldReports = new List<JObject>();
    }

    public readonly List<Account> Accounts = new List<Account>();

    /// <summary>How long a token is good for after its login.</summary>
    public TimeSpan TokenLifetime = TimeSpan.FromDays(1);

    /// <summary>What each endpoint answers, by method and path under the root, from its account
    /// and the JSON body sent; a path with "{0}" (the user id) needs that user's token and gets
    /// its account, the others get null. Another endpoint is one more entry.</summary>
    readonly Dictionary<string, Func<Account, JObject, (int, object)>> endpoints;

    HttpListener listener;

    /// <summary>The server's root, e.g. http://127.0.0.1:40123: the Game endpoint.</summary>
    public string Address { get; private set; }

    public BackendServer()
    {
        endpoints = new Dictionary<string, Func<Account, JObject, (int, object)>>
        {
            { "GET /", (none, body) => (200, new { game = "farmcubes" }) },
            { "POST /login/device", (none, body) => Login(DeviceAccount((string)body["deviceId"])) },
            { "POST /login/facebook", LoginByFacebook },
            { "GET /users/{0}/data", (account, body) => (200, new { data = account.Data, revision = account.Revision }) },
            { "POST /users/{0}/data", PushData },
            { "POST /users/{0}/gold", (account, body) => { account.GoldReports.Add(body); return (200, new { reports = account.GoldReports.Count }); } },
        };
        while (listener == null)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            try
            {
                listener = new HttpListener();
                listener.Prefixes.Add(Address + "/");
                listener.Start();
            }
            catch (HttpListenerException)
            {
                listener = null;
            }
        }
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Close();
    }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (Exception) { return; }
            int status;
            object answer;
            lock (Accounts)
            {
                try { (status, answer) = Answer(context.Request); }
                catch (Exception e) { (status, answer) = (400, new { error = "UnknownError", errorBody = e.Message }); }
            }
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The caller has gone (the game quit while it waited).
            }
        }
    }

    (int, object) Answer(HttpListenerRequest request)
    {
        string text = new StreamReader(request.InputStream).ReadToEnd();
        JObject body = text.Trim().Length > 0 ? JObject.Parse(text) : new JObject();
        Match user = Regex.Match(request.Url.AbsolutePath, @"^/users/(\d+)/");
        string path = user.Success ? "/users/{0}/" + request.Url.AbsolutePath.Substring(user.Length) : request.Url.AbsolutePath;
        Func<Account, JObject, (int, object)> endpoint;
        if (!endpoints.TryGetValue(request.HttpMethod + " " + path, out endpoint)) return (404, new { error = "UnknownError" });
        if (!user.Success) return endpoint(null, body);

        Account account = Accounts.Find(a => a.UserId == int.Parse(user.Groups[1].Value));
        if (account == null || request.Headers["Authorization"] != "token " + account.Token || DateTime.UtcNow >= account.TokenExpiry)
            return (401, new { error = "InvalidToken" });
        return endpoint(account, body);
    }

    Account DeviceAccount(string deviceId)
    {
        return Accounts.Find(a => a.DeviceId == deviceId) ?? NewAccount(deviceId);
    }

    Account NewAccount(string deviceId)
    {
        var account = new Account { UserId = Accounts.Count + 1, DeviceId = deviceId };
        Accounts.Add(account);
        return account;
    }

    (int, object) LoginByFacebook(Account none, JObject body)
    {
        string deviceId = (string)body["deviceId"];
        string facebookId = ((string)body["accessToken"] ?? "").Split('|')[0];
        if (facebookId.Length == 0) return (400, new { error = "InvalidToken" });
        Account account = Accounts.Find(a => a.FacebookId == facebookId)
            ?? Accounts.Find(a => a.DeviceId == deviceId && a.FacebookId == null) ?? NewAccount(deviceId);
        account.FacebookId = facebookId;
        return Login(account);
    }

    /// <summary>A new token; the item id is the user id.</summary>
    (int, object) Login(Account account)
    {
        account.Token = Guid.NewGuid().ToString("N");
        account.TokenExpiry = DateTime.UtcNow + TokenLifetime;
        return (200, new { userId = account.UserId, userItemId = account.UserId, facebookId = account.FacebookId, accessToken = account.Token, accessTokenExpiry = account.TokenExpiry });
    }

    (int, object) PushData(Account account, JObject body)
    {
        if ((int?)body["revision"] != account.Revision)
            return (409, new { error = "StaleRevision", revision = account.Revision, data = account.Data });
        JObject[] operations = body["operations"].Cast<JObject>().ToArray();
        JObject invalid = operations.FirstOrDefault(op => op["key"] == null || ((string)op["op"] != "set" && (string)op["op"] != "unset"));
        if (invalid != null)
            return (400, new { error = "InvalidOperation", revision = account.Revision, operation = invalid });
        foreach (JObject op in operations)
        {
            if ((string)op["op"] == "set") account.Data[(string)op["key"]] = (string)op["value"];
            else account.Data.Remove((string)op["key"]);
        }
        return (200, new { revision = ++account.Revision });
    }
}
