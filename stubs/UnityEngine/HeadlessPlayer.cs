// Stand-in for the Unity player itself: the part of the engine stand-in that the host drives.
// Unity has no public form for these members (run a frame, feed the mouse and keys, register how a
// scene is built, build a prefab and register it for Resources.Load), so they are gathered here.
// Everything else in stubs/UnityEngine is Unity's own public surface, but Animator.Controller: the
// table of transitions that stands for the animator controller asset a prefab gives its Animator.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class HeadlessPlayer
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<float, Action>> timers = new List<KeyValuePair<float, Action>>();
        static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();
        static readonly Queue<Action> inputQueue = new Queue<Action>();
        static DateTime realTimeOfFrame = DateTime.UtcNow;

        /// <summary>Where Debug.Log writes; the host prints it, a test may read it.</summary>
        public static TextWriter Log = Console.Out;

        /// <summary>The host's --release: Debug.isDebugBuild is false, so the release-only paths run.</summary>
        public static bool Release;

        /// <summary>Set by Application.Quit; the host ends its loop.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>URLs handed to Application.OpenURL, which opens nothing here.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>The host's `gui`: the label of the GUI.Button that answers true at the next OnGUI,
        /// and the text the next GUI.TextField drawn takes; each is cleared once taken.</summary>
        public static string GuiPress, GuiTyped;

        /// <summary>The labels of the GUI.Buttons drawn at the last OnGUI.</summary>
        public static readonly List<string> GuiButtons = new List<string>();

        /// <summary>Raised once a frame after the coroutines, for the tween stand-in.</summary>
        public static event Action TweenUpdate;

        /// <summary>Raised once a frame after LateUpdate, for the SWF clip stand-in.</summary>
        public static event Action ClipUpdate;

        /// <summary>The Assets folder: StreamingAssets and Resources are read from it, the
        /// persistent data folder sits beside it. Found above the working folder unless set.</summary>
        public static string DataPath
        {
            get { return dataPath ?? (dataPath = FindAssets()); }
            set { dataPath = Path.GetFullPath(value); PlayerPrefs.Reload(); }
        }
        static string dataPath;

        static string FindAssets()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    if (Directory.Exists(Path.Combine(dir.FullName, "Assets", "StreamingAssets")))
                        return Path.Combine(dir.FullName, "Assets");
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        }

        public static void RegisterScene(string name, Action build) { sceneBuilders[name] = build; }

        internal static readonly Dictionary<string, Object> hostPrefabs = new Dictionary<string, Object>();

        /// <summary>The host registers a prefab it builds in code under the path that Resources.Load
        /// names it by, as Unity finds a prefab saved under Assets/Resources.</summary>
        public static void RegisterHostPrefab(string path, Object prefab) { hostPrefabs[path] = prefab; }

        /// <summary>A prefab the host builds in code: an asset outside the scene, so it gets no
        /// messages and is not found; Instantiate brings copies of it to life.</summary>
        public static GameObject NewPrefab(string name) { return new GameObject(name, true); }

        public static void MoveMouse(float x, float y) { inputQueue.Enqueue(() => Input.mousePosition = new Vector3(x, y, 0)); }
        public static void MouseDown(float x, float y) { MoveMouse(x, y); inputQueue.Enqueue(() => Input.Press(true)); }
        public static void MouseUp(float x, float y) { MoveMouse(x, y); inputQueue.Enqueue(() => Input.Press(false)); }
        public static void KeyDown(KeyCode key) { inputQueue.Enqueue(() => Input.Key(key, true)); }
        public static void KeyUp(KeyCode key) { inputQueue.Enqueue(() => Input.Key(key, false)); }

        /// <summary>The application goes to the background (true) or comes back (false): focus is
        /// lost before the pause, and regained after the resume.</summary>
        public static void Pause(bool paused)
        {
            if (paused) Broadcast("OnApplicationFocus", false);
            Broadcast("OnApplicationPause", paused);
            if (!paused) Broadcast("OnApplicationFocus", true);
        }

        /// <summary>Ends the application as the player does: OnApplicationQuit, then everything is destroyed.</summary>
        public static void Quit()
        {
            Broadcast("OnApplicationQuit", null);
            Reset();
        }

        /// <summary>Destroys every object and starts time, input and scenes anew.</summary>
        public static void Reset()
        {
            foreach (var go in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            pendingDestroy.Clear();
            timers.Clear();
            inputQueue.Clear();
            Coroutines.Clear();
            sceneBuilders.Clear();
            OpenedUrls.Clear();
            GuiPress = GuiTyped = null;
            QuitRequested = false;
            Time.Restart();
            Input.Clear();
            PlayerPrefs.Reload();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++) RunFrame();
        }

        public static void RunSeconds(float seconds)
        {
            RunFrames((int)Math.Ceiling(seconds / Time.deltaTime - 1e-3));
        }

        /// <summary>One frame of Unity's loop: input, Start, Update, coroutines, tweens, timed
        /// animation events, LateUpdate, clips, OnGUI, end-of-frame coroutines, then the deferred Destroys.</summary>
        public static void RunFrame()
        {
            Time.Advance();
            Input.BeginFrame();
            while (inputQueue.Count > 0) inputQueue.Dequeue()();
            RunStarts();
            Send("Update");
            Coroutines.Resume(false);
            TweenUpdate?.Invoke();
            RunTimers();
            Send("LateUpdate");
            ClipUpdate?.Invoke();
            GuiButtons.Clear();
            Send("OnGUI");
            Coroutines.Resume(true);
            foreach (var obj in pendingDestroy.ToList()) DestroyNow(obj);
            pendingDestroy.Clear();
            KeepRealTimeWhileLoading();
        }

        /// <summary>While a web request is open, frames take their real 1/60 s, so the game's
        /// time-outs, which count frames, measure real time.</summary>
        static void KeepRealTimeWhileLoading()
        {
            DateTime due = realTimeOfFrame.AddSeconds(Time.deltaTime);
            if (WWW.Pending > 0 && due > DateTime.UtcNow) Thread.Sleep(due - DateTime.UtcNow);
            realTimeOfFrame = DateTime.UtcNow;
        }

        internal static void After(float seconds, Action action)
        {
            timers.Add(new KeyValuePair<float, Action>(Time.time + seconds, action));
        }

        static void RunTimers()
        {
            foreach (var timer in timers.Where(t => t.Key <= Time.time + 1e-4f).ToList())
            {
                timers.Remove(timer);
                timer.Value();
            }
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (var mb in behaviours.ToList())
                {
                    if (mb.started || mb.destroyed || !mb.enabled || !mb.gameObject.live) continue;
                    mb.started = true;
                    any = true;
                    Invoke(mb, "Start", null);
                }
            }
        }

        static void Send(string message)
        {
            foreach (var mb in behaviours.ToList())
                if (mb.started && !mb.destroyed && mb.enabled && mb.gameObject.live) Invoke(mb, message, null);
        }

        static void Broadcast(string message, object argument)
        {
            foreach (var mb in behaviours.ToList())
                if (!mb.destroyed && mb.gameObject.live) Invoke(mb, message, argument);
        }

        internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => g.inScene).ToList(); }

        internal static void Register(GameObject go) { objects.Add(go); }
        internal static void Register(MonoBehaviour mb) { behaviours.Add(mb); }

        /// <summary>After a change of activity, parent or enabled state: Awake the first time an
        /// object is live, then OnEnable or OnDisable as each script's state changes; a deactivated
        /// object's coroutines stop.</summary>
        internal static void RefreshActivation(GameObject go)
        {
            if (go == null) return;
            bool live = go.live;
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.destroyed) continue;
                if (live && !mb.awoken)
                {
                    mb.awoken = true;
                    Invoke(mb, "Awake", null);
                }
                if (live && mb.enabled && !mb.onEnabled && !mb.destroyed)
                {
                    mb.onEnabled = true;
                    Invoke(mb, "OnEnable", null);
                }
                else if ((!live || !mb.enabled) && mb.onEnabled)
                {
                    mb.onEnabled = false;
                    Invoke(mb, "OnDisable", null);
                }
                if (!live) mb.StopAllCoroutines();
            }
            foreach (Transform child in go.transform.children.ToList()) RefreshActivation(child.gameObject);
        }

        internal static void DestroyLater(Object obj)
        {
            if ((object)obj != null && !pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyComponent(c);
                go.transform.AttachTo(null);
                objects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                if (mb.onEnabled)
                {
                    mb.onEnabled = false;
                    Invoke(mb, "OnDisable", null);
                }
                if (mb.awoken) Invoke(mb, "OnDestroy", null);
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        internal static void LoadScene(string name)
        {
            Action build;
            if (!sceneBuilders.TryGetValue(name, out build))
                throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            build();
        }

        /// <summary>The most derived method of that name, private and inherited ones included.</summary>
        internal static MethodInfo FindMessage(Type type, string name, int parameterCount)
        {
            string key = type.FullName + ":" + name + ":" + parameterCount;
            MethodInfo found;
            if (messageCache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount);
            return messageCache[key] = found;
        }

        /// <summary>Sends a message; an exception is logged and the loop goes on, as in Unity.</summary>
        internal static void Invoke(MonoBehaviour mb, string name, object argument)
        {
            MethodInfo method = FindMessage(mb.GetType(), name, 1) is MethodInfo withArgument && argument != null
                ? withArgument : FindMessage(mb.GetType(), name, 0);
            if (method == null) return;
            try
            {
                object result = method.Invoke(mb, method.GetParameters().Length == 1 ? new[] { argument } : null);
                if (result is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}
