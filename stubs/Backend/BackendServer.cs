// Stand-in for the game's server, the one the config's Game address names (endpoints as the code
// calls them: shared/notes/backend.md): a small HTTP server on 127.0.0.1, on a free port, that
// keeps its accounts and their data in memory for its run and answers from what it was sent.
// Device login gives the device's account (a new one for an unknown device); Facebook login gives
// the account of the Facebook user the token names (its text up to the first '|', or all of it),
// linking that user to the device's account the first time; the player's data is a flat map of
// strings under a revision that each push raises, and a push at another revision answers
// StaleRevision with the current data; gold reports and device tokens are kept. Calls under
// /users/{id} need that user's unexpired token and get a 401 without it. GET / is the page the
// connectivity check opens. It is also the Leaderboards and Passport address: each level's rankings
// come from the high scores in its users' data, ranked dense (1,1,2) or standard (1,1,3), and the
// Passport answers users by id with their Facebook id and name. A purchase receipt is verified
// once; one it has seen answers 400. The friends of the Facebook stand-in's social graph are its
// users from the start, with the high scores the graph gives them.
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
        public string FacebookName;
        public List<string> DeviceTokens = new List<string>();
    }

    public readonly List<Account> Accounts = new List<Account>();

    /// <summary>The bodies of the purchases verified, in order.</summary>
    public readonly List<JObject> Purchases = new List<JObject>();

    /// <summary>How long a token is good for after its login.</summary>
    public TimeSpan TokenLifetime = TimeSpan.FromDays(1);

    /// <summary>What each endpoint answers, by method and path under the root, from its account
    /// and the JSON body sent; a path with "{0}" (the user id) needs that user's token and gets
    /// its account, the others get null. Another endpoint is one more entry.</summary>
    readonly Dictionary<string, Func<Account, JObject, (int, object)>> endpoints;

    HttpListener listener;

    /// <summary>The server's root, e.g. http://127.0.0.1:40123: the Game endpoint.</summary>
    public string Address { get; private set; }

    /// <summary>On a free port, or on the port given: that of a stopped server, back up with no accounts.</summary>
    public BackendServer(int port = 0)
    {
        endpoints = new Dictionary<string, Func<Account, JObject, (int, object)>>
        {
            { "GET /", (none, body) => (200, new { game = "farmcubes" }) },
            { "POST /login/device", (none, body) => Login(DeviceAccount((string)body["deviceId"])) },
            { "POST /login/facebook", LoginByFacebook },
            { "GET /users/{0}/data", (account, body) => (200, new { data = account.Data, revision = account.Revision }) },
            { "POST /users/{0}/data", PushData },
            { "POST /users/{0}/gold", (account, body) => { account.GoldReports.Add(body); return (200, new { reports = account.GoldReports.Count }); } },
            { "POST /users/{0}/devices", (account, body) => { account.DeviceTokens.Add((string)body["deviceId"]); return (200, new { devices = account.DeviceTokens.Count }); } },
            { "POST /purchases/verify", Verify },
            { "GET /leaderboards", (none, body) => (200, Enumerable.Range((int?)body["offset"] ?? 0, (int?)body["limit"] ?? 10).Select(level => Board(level + 1, body)).ToList()) },
            { "GET /leaderboards/{level}", (none, body) => (200, Board((int)body["level"], body)) },
            { "GET /leaderboards/{level}/users/{id}", (none, body) => { RankEntry entry = Rankings((int)body["level"], body).Find(r => r.id == (string)body["id"]); return entry != null ? (200, entry) : (404, new { error = "NotFound" }); } },
            { "GET /farmcubes/users", (none, body) => (200, new { users = Accounts.Where(a => body["ids"].Values<string>().Contains(a.UserId.ToString())).Select(a => new { id = a.UserId.ToString(), facebook_id = a.FacebookId, facebook_name = a.FacebookName }) }) },
        };
        // The Facebook stand-in's friends play too, with the progress their data holds.
        foreach (SocialGraph.Person friend in SocialGraph.Current.friends)
        {
            Accounts.Add(new Account { UserId = friend.userId, FacebookId = friend.id, FacebookName = friend.name, Data = { ["UserProgressData-HighScores"] = string.Join("|", friend.highScores) } });
        }
        while (listener == null)
        {
            var probe = new TcpListener(IPAddress.Loopback, port);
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
        foreach (string key in request.QueryString.AllKeys) body[key] = request.QueryString[key];
        Match user = Regex.Match(request.Url.AbsolutePath, @"^/users/(\d+)/");
        string path = user.Success ? "/users/{0}/" + request.Url.AbsolutePath.Substring(user.Length) : request.Url.AbsolutePath;
        Match board = Regex.Match(path, @"^/leaderboards/(\d+)(/users/(\d+))?$");
        if (board.Success)
        {
            body["level"] = int.Parse(board.Groups[1].Value);
            body["id"] = board.Groups[3].Value;
            path = board.Groups[2].Success ? "/leaderboards/{level}/users/{id}" : "/leaderboards/{level}";
        }
        Func<Account, JObject, (int, object)> endpoint;
        string method = request.Headers["X-HTTP-Method-Override"] ?? request.HttpMethod;
        if (!endpoints.TryGetValue(method + " " + path, out endpoint)) return (404, new { error = "UnknownError" });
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

    /// <summary>The lowest user id not taken.</summary>
    Account NewAccount(string deviceId)
    {
        int userId = 1;
        while (Accounts.Any(a => a.UserId == userId)) userId++;
        var account = new Account { UserId = userId, DeviceId = deviceId };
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
        account.FacebookName = facebookId == SocialGraph.Current.me.id ? SocialGraph.Current.me.name : null;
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

    /// <summary>Google's purchase token, Apple's receipt or Amazon's receipt id: each verifies once.</summary>
    (int, object) Verify(Account none, JObject body)
    {
        string receipt = (string)(body["purchaseToken"] ?? body["receiptData"] ?? body["receiptId"]);
        if (string.IsNullOrEmpty(receipt) || Purchases.Any(p => (string)(p["purchaseToken"] ?? p["receiptData"] ?? p["receiptId"]) == receipt))
            return (400, new { error = "InvalidReceipt" });
        Purchases.Add(body);
        return (200, new { verified = (string)body["productId"] });
    }

    object Board(int level, JObject query)
    {
        return new { level_id = level, rankings = Rankings(level, query).Take((int?)query["length"] ?? 10).ToList() };
    }

    /// <summary>The users with a high score on the level in their data ("UserProgressData-HighScores",
    /// one score a level joined by '|'), best first; equal scores share a rank, and the next rank is
    /// one more (dense) or their place (standard, as ?ranking=standard asks).</summary>
    List<RankEntry> Rankings(int level, JObject query)
    {
        var ranked = new List<RankEntry>();
        foreach (var entry in Accounts.Select(a => (a.UserId, score: HighScore(a, level))).Where(e => e.score > 0).OrderByDescending(e => e.score).ThenBy(e => e.UserId))
        {
            RankEntry last = ranked.LastOrDefault();
            int rank = last != null && last.score == entry.score ? last.rank
                : (string)query["ranking"] == "standard" ? ranked.Count + 1 : (last == null ? 0 : last.rank) + 1;
            ranked.Add(new RankEntry { id = entry.UserId.ToString(), rank = rank, score = entry.score });
        }
        return ranked;
    }

    static int HighScore(Account account, int level)
    {
        string scores;
        string[] perLevel = account.Data.TryGetValue("UserProgressData-HighScores", out scores) ? scores.Split('|') : new string[0];
        int score;
        return level <= perLevel.Length && int.TryParse(perLevel[level - 1], out score) ? score : 0;
    }

    class RankEntry
    {
        public string id;
        public int rank;
        public int score;
    }
}
