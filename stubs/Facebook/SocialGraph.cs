// Stand-in for Facebook's social graph, as the Facebook stand-in (FB) answers from it: the local
// stand-in user ("me"), the friends who play (each with the user id of the account the game's server
// stand-in keeps for them and the high scores their synced progress holds, so their progress comes
// back through the leaderboards), people who can be invited, and the app requests between them. It
// starts from SocialGraph.json beside this file, built into the assembly; what the game sends is
// added to it for the run, and what it accepts or deletes is removed. Profile pictures are one blank
// picture.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;

public class SocialGraph
{
    public class Person
    {
        public string id;
        public string name;
        public int userId;
        public List<int> highScores;
    }

    public class AppRequest
    {
        public string id;
        public string from;
        public string to;
        public string action_type;
        public string @object;
        public string message;
    }

    public Person me;
    public List<Person> friends;
    public List<Person> invitable;
    public List<AppRequest> requests;

    /// <summary>The graph of this run.</summary>
    public static SocialGraph Current { get; private set; } = Read();

    /// <summary>Starts the graph afresh from its file, as on a new device.</summary>
    public static void Reset()
    {
        Current = Read();
    }

    static SocialGraph Read()
    {
        using (var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("SocialGraph.json")))
        {
            return JsonConvert.DeserializeObject<SocialGraph>(reader.ReadToEnd());
        }
    }

    /// <summary>A file URL of the blank picture every profile shows.</summary>
    public static string PictureUrl
    {
        get
        {
            string file = Path.Combine(Path.GetTempPath(), "farmcubes-facebook-picture.png");
            if (!File.Exists(file)) File.WriteAllBytes(file, new Texture2D(1, 1).EncodeToPNG());
            return new System.Uri(file).AbsoluteUri;
        }
    }

    /// <summary>Adds a request from the user to each of the given people; its id is the request's.</summary>
    public string Send(string actionType, string objectId, string message, IEnumerable<string> to)
    {
        string id = "6" + (++sent).ToString("D11");
        foreach (string person in to)
        {
            requests.Add(new AppRequest { id = id + "_" + person, from = me.id, to = person, action_type = actionType, @object = objectId, message = message });
        }

        return id;
    }

    int sent;
}
