// Stand-in for Unity's static player services (UnityEngine): Time with fixed 1/60 s frames, Input
// fed by the host, Screen, Application (editor paths, additive scene loading through the host's
// builders), Debug writing to the host's log, PlayerPrefs kept in a file, Resources (JSON assets and
// the prefabs the host registers), SystemInfo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Input keeps mouse and key edges for one frame: BeginFrame clears them, so the host must feed
    /// Press, Key and mousePosition after it for the scripts to see them that frame. Clear also
    /// drops held buttons and keys between runs. Time counts frames through Advance and is reset by
    /// Restart.
    /// </summary>
    public static class Time
    {
        const float FrameTime = 1f / 60f;

        public static int frameCount { get; private set; }
        public static float time { get { return frameCount * FrameTime; } }
        /// <summary>
        /// Always 1/60 s, however long the frame really took, while Unity reports the measured
        /// frame time.
        /// </summary>
        public static float deltaTime { get { return FrameTime; } }
        public static float smoothDeltaTime { get { return FrameTime; } }
        /// <summary>
        /// Fixed at 1 and cannot be set, unlike Unity, where scripts set timeScale to slow or pause
        /// time.
        /// </summary>
        public static float timeScale { get { return 1f; } }

        internal static void Advance() { frameCount++; }
        internal static void Restart() { frameCount = 0; }
    }

    public enum KeyCode { Escape = 27 }

    public enum TouchPhase { Began, Ended = 3 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>The mouse and keys as the host fed them; edges last one frame. No touches: the player is an editor.</summary>
    public static class Input
    {
        static bool held, pressedThisFrame, releasedThisFrame;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>(), keysHeld = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }
        public static Touch[] touches { get { return new Touch[0]; } }

        /// <summary>
        /// Only button 0 is tracked, so the right and middle buttons always read false here, unlike
        /// Unity.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && pressedThisFrame; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && releasedThisFrame; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

        internal static void BeginFrame()
        {
            pressedThisFrame = releasedThisFrame = false;
            keysDown.Clear();
            keysUp.Clear();
        }

        internal static void Press(bool down)
        {
            if (down == held) return;
            held = down;
            if (down) pressedThisFrame = true; else releasedThisFrame = true;
        }

        internal static void Key(KeyCode key, bool down)
        {
            if (down && keysHeld.Add(key)) keysDown.Add(key);
            if (!down && keysHeld.Remove(key)) keysUp.Add(key);
        }

        internal static void Clear()
        {
            BeginFrame();
            held = false;
            keysHeld.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 768 by 1024, whereas Unity reports the actual screen or window size.
        /// </summary>
        public static int width { get { return 768; } }
        public static int height { get { return 1024; } }
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxEditor = 16 }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    /// <summary>The player runs as Unity's editor does: app files are read from StreamingAssets.</summary>
    public static class Application
    {
        public static bool isEditor { get { return true; } }
        public static bool isPlaying { get { return true; } }
        public static bool isWebPlayer { get { return false; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxEditor; } }
        public static string dataPath { get { return HeadlessPlayer.DataPath; } }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        public static string persistentDataPath { get { return Path.GetFullPath(dataPath + "/../PersistentData"); } }

        /// <summary>As on a device with a network: the machine's local one. Whether a server answers
        /// there is for the game's own connectivity check.</summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int targetFrameRate { get; set; }

        public static bool HasProLicense() { return false; }

        public static void OpenURL(string url)
        {
            HeadlessPlayer.OpenedUrls.Add(url);
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit() { HeadlessPlayer.QuitRequested = true; }

        public static void LoadLevelAdditive(string name) { HeadlessPlayer.LoadScene(name); }

        /// <summary>
        /// Loads the scene at once and returns an operation already done, while in Unity the load
        /// runs over later frames.
        /// </summary>
        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            HeadlessPlayer.LoadScene(name);
            return new AsyncOperation { isDone = true };
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return !HeadlessPlayer.Release; } }

        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }

        /// <summary>Pauses the editor; the headless player has nothing to pause.</summary>
        public static void Break() { }

        static void Write(string prefix, object message)
        {
            lock (HeadlessPlayer.Log) HeadlessPlayer.Log.WriteLine(prefix + (message ?? "Null"));
        }
    }

    /// <summary>Kept in PlayerPrefs.json in the persistent data folder, written through on each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, object>();
                return values;
            }
        }

        internal static void Reload() { values = null; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { object v; return Values.TryGetValue(key, out v) && (v is long || v is int) ? Convert.ToInt32(v) : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { object v; return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
    }

    public static class Resources
    {
        /// <summary>A prefab the host registered under that path (HeadlessPlayer.RegisterHostPrefab); else an asset saved as
        /// Assets/Resources/path.json, whose "__type" names its ScriptableObject class and whose
        /// other members are its fields; else null.</summary>
        public static Object Load(string path)
        {
            Object prefab;
            if (HeadlessPlayer.hostPrefabs.TryGetValue(path, out prefab)) return prefab;
            string file = Path.Combine(Application.dataPath, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            var json = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file));
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType((string)json["__type"])).First(t => t != null);
            json.Remove("__type");
            ScriptableObject asset = ScriptableObject.CreateInstance(type);
            JsonConvert.PopulateObject(json.ToString(), asset, new JsonSerializerSettings { ContractResolver = new FieldsResolver() });
            asset.name = Path.GetFileName(path);
            return asset;
        }

        /// <summary>An asset file holds the fields Unity serializes: public ones and [SerializeField] ones.</summary>
        class FieldsResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override List<Newtonsoft.Json.Serialization.JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var fields = new List<Newtonsoft.Json.Serialization.JsonProperty>();
                for (Type t = type; t != null && t != typeof(ScriptableObject); t = t.BaseType)
                    foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                        {
                            var property = CreateProperty(f, memberSerialization);
                            property.Readable = property.Writable = true;
                            fields.Add(property);
                        }
                return fields;
            }
        }

        /// <summary>
        /// Unloads nothing and is done at once.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

        public static Object[] FindObjectsOfTypeAll(Type type) { return Object.FindObjectsOfType(type); }
    }

    public static class SystemInfo
    {
        /// <summary>Stable for this machine and user, as a device's id is.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        public static string deviceModel { get { return "Headless Player"; } }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
