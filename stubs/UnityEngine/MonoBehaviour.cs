// Stand-in for Unity's MonoBehaviour and coroutines: a script's messages are found by name and
// sent by the headless player loop; coroutines run at once to their first yield and are resumed
// by the loop according to what they yield.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool onEnabled;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }

        /// <summary>Finds the IEnumerator method by name, private ones included.</summary>
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = HeadlessPlayer.FindMessage(GetType(), methodName, 0);
            if (method == null) throw new MissingMethodException(GetType().Name, methodName);
            return Coroutines.Start(this, (IEnumerator)method.Invoke(this, null), methodName);
        }

        public void StopCoroutine(string methodName) { Coroutines.Stop(c => c.owner == this && c.methodName == methodName); }
        public void StopAllCoroutines() { Coroutines.Stop(c => c.owner == this); }
    }

    public class YieldInstruction
    {
        /// <summary>True while a coroutine that yielded this must keep waiting.</summary>
        internal virtual bool keepWaiting { get { return false; } }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// This is resumed like a plain yield, in the next frame's coroutine phase. Unity resumes it
    /// after the next physics step.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        internal override bool keepWaiting { get { return !isDone; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object waitingFor;
        internal int waitFrame;
        internal float resumeTime;
    }

    /// <summary>The coroutine scheduler the player loop drives.</summary>
    static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();
        static bool inEndOfFrame;

        internal static void Clear() { running.Clear(); }

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.live)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, methodName = methodName };
            c.stack.Push(routine);
            running.Add(c);
            Step(c);
            return c;
        }

        public static void Stop(Func<Coroutine, bool> which)
        {
            foreach (var c in running.Where(which).ToList())
            {
                c.done = true;
                running.Remove(c);
            }
        }

        /// <summary>Runs the coroutine up to its next yield; nested IEnumerators run inside it.</summary>
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) Finish(c);
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitingFor = yielded;
                c.waitFrame = Time.frameCount + (inEndOfFrame && yielded is WaitForEndOfFrame ? 1 : 0);
                if (yielded is WaitForSeconds wait) c.resumeTime = Time.time + wait.seconds;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
        }

        static bool Ready(Coroutine c)
        {
            object w = c.waitingFor;
            if (w is WaitForSeconds) return Time.frameCount > c.waitFrame && Time.time >= c.resumeTime - 1e-4f;
            if (w is Coroutine nested) return nested.done;
            if (w is YieldInstruction yi) return Time.frameCount > c.waitFrame && !yi.keepWaiting;
            return Time.frameCount > c.waitFrame;
        }

        /// <summary>The loop's coroutine phase, or its end-of-frame phase.</summary>
        internal static void Resume(bool endOfFrame)
        {
            inEndOfFrame = endOfFrame;
            foreach (var c in running.ToList())
            {
                if (c.done || (c.waitingFor is WaitForEndOfFrame) != endOfFrame) continue;
                if (endOfFrame ? Time.frameCount >= c.waitFrame : Ready(c)) Step(c);
            }
            inEndOfFrame = false;
        }
    }
}
