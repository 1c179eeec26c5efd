// Stand-in for DOTween by Demigiant, a Unity tween engine: tweens kept in a list and advanced by
// Time.deltaTime once a frame by the headless player loop, with the four eases the game uses,
// sequences (an interval, then the appended tweens in order), WaitForCompletion for coroutines and
// IsTweening by target. Each tween ends exactly on its end value; punch and shake end where they
// started; blendable moves add exactly their full delta. A tween whose target is destroyed is killed.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate void DOSetter<T>(T pNewValue);
}

namespace DG.Tweening
{
    /// <summary>DOTween's numbering; OutQuad is its default ease.</summary>
    public enum Ease { Linear = 1, OutQuad = 6, InOutQuad = 7, OutCirc = 21, OutBack = 27 }

    public static class DOTween
    {
        internal static readonly List<Tween> running = new List<Tween>();

        static DOTween() { HeadlessPlayer.TweenUpdate += Update; }

        /// <summary>True while a live tween, or one waiting in a live sequence, has that target.</summary>
        public static bool IsTweening(object targetOrId)
        {
            return targetOrId != null && running.Exists(t => t.Has(targetOrId));
        }

        public static Sequence Sequence() { return new Sequence(); }

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return new Tweener(null, duration, null, (e, last) => setter(last ? endValue : startValue + (endValue - startValue) * e));
        }

        static void Update()
        {
            foreach (Tween t in running.ToArray())
                if (running.Contains(t) && t.Step(Time.deltaTime) >= 0f) running.Remove(t);
            Blend.Release();
        }
    }

    public abstract class Tween
    {
        internal readonly object target;
        internal Ease ease = Ease.OutQuad;
        internal bool complete, killed;

        internal Tween(object target)
        {
            this.target = target;
            DOTween.running.Add(this);
        }

        internal bool done { get { return complete || killed; } }

        internal virtual bool Has(object t) { return !done && ReferenceEquals(target, t); }

        /// <summary>Advances by dt seconds; returns the time left over once done, or -1 while running.</summary>
        internal abstract float Step(float dt);
    }

    public class Tweener : Tween
    {
        readonly float duration;
        readonly Action<float, bool> apply;
        Action begin;
        float elapsed;

        /// <summary>begin runs at the first step; apply gets the eased fraction, and last=true once at the end.</summary>
        internal Tweener(object target, float duration, Action begin, Action<float, bool> apply) : base(target)
        {
            this.duration = duration;
            this.begin = begin;
            this.apply = apply;
        }

        internal override float Step(float dt)
        {
            if (done) return 0f;
            if (target is UnityEngine.Object obj && obj == null)
            {
                killed = true;
                return 0f;
            }
            begin?.Invoke();
            begin = null;
            elapsed += dt;
            if (elapsed < duration - 1e-4f)
            {
                apply(Evaluate(ease, elapsed / duration), false);
                return -1f;
            }
            complete = true;
            apply(1f, true);
            return Math.Max(0f, elapsed - duration);
        }

        /// <summary>Robert Penner's equations.</summary>
        static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.OutBack: t -= 1f; return t * t * (2.70158f * t + 1.70158f) + 1f;
                case Ease.OutCirc: t -= 1f; return (float)Math.Sqrt(1f - t * t);
                default: return -t * (t - 2f);
            }
        }
    }

    /// <summary>Starts when created: waits its prepended interval, then runs the appended tweens one after another.</summary>
    public sealed class Sequence : Tween
    {
        internal readonly List<Tween> tweens = new List<Tween>();
        internal float delay;
        int index;

        internal Sequence() : base(null) { }

        internal override bool Has(object t) { return !done && tweens.Exists(x => x.Has(t)); }

        internal override float Step(float dt)
        {
            if (done) return 0f;
            delay -= dt;
            if (delay > 1e-4f) return -1f;
            float left = Math.Max(0f, -delay);
            delay = 0f;
            for (; index < tweens.Count; index++)
            {
                left = tweens[index].Step(left);
                if (left < 0f) return -1f;
            }
            complete = true;
            return left;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            DOTween.running.Remove(t);
            s.tweens.Add(t);
            return s;
        }

        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            s.delay += interval;
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static YieldInstruction WaitForCompletion(this Tween t) { return new TweenWait(t); }
    }

    /// <summary>Keeps a coroutine waiting until the tween is complete or killed.</summary>
    sealed class TweenWait : YieldInstruction
    {
        readonly Tween tween;
        internal TweenWait(Tween tween) { this.tween = tween; }
        internal override bool keepWaiting { get { return !tween.done; } }
    }

    public static class ShortcutExtensions
    {
        /// <summary>Scales around the start scale towards a new direction every 1/vibrato s (randomness in
        /// degrees mixes random directions in), fading out if asked; ends on the start scale.</summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            Vector3 start = Vector3.zero, direction = Vector3.zero;
            int count = Math.Max(2, (int)(vibrato * duration)), segment = -1;
            float mix = Mathf.Clamp01(randomness / 180f);
            return new Tweener(target, duration, () => start = target.localScale, (t, last) =>
            {
                int i = Math.Min(count - 1, (int)(t * count));
                if (i != segment)
                {
                    segment = i;
                    var random = new Vector3(Noise(), Noise(), Noise());
                    direction = (Vector3.one.normalized * (i % 2 == 0 ? 1f - mix : mix - 1f) + random.normalized * mix).normalized;
                }
                float wave = (float)Math.Sin(Math.PI * (t * count - i)) * strength * (fadeOut ? 1f - t : 1f);
                target.localScale = last ? start : start + direction * wave;
            }).SetEase(Ease.Linear);
        }

        /// <summary>Adds byValue to the world position bit by bit, alongside other blendable moves.</summary>
        public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
        {
            Tweener tween = null;
            return tween = new Tweener(target, duration, null, (e, last) => Blend.Set(target, tween, last ? byValue : byValue * e, last));
        }

        /// <summary>Swings the local position towards punch and back (the back swings scaled by
        /// elasticity), decaying, vibrato times a second; ends on the start position.</summary>
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
        {
            Vector3 start = Vector3.zero;
            int swings = Math.Max(2, (int)(vibrato * duration));
            return new Tweener(target, duration, () => start = target.localPosition, (t, last) =>
            {
                float wave = (float)Math.Sin(Math.PI * swings * t);
                if (wave < 0f) wave *= Mathf.Clamp01(elasticity);
                target.localPosition = last ? start : start + punch * (wave * (1f - t));
            }).SetEase(Ease.Linear);
        }

        static readonly System.Random noise = new System.Random(1);
        static float Noise() { return (float)noise.NextDouble() * 2f - 1f; }
    }

    /// <summary>The blendable moves of one transform: its position is where they began (shifted by any
    /// other move meanwhile) plus the full deltas of the finished ones plus the parts of the running ones.</summary>
    sealed class Blend
    {
        static readonly Dictionary<Transform, Blend> all = new Dictionary<Transform, Blend>(ReferenceEqualityComparer.Instance);
        readonly Dictionary<Tween, Vector3> parts = new Dictionary<Tween, Vector3>();
        Vector3 origin, written, settled;

        /// <summary>value is the move's world delta so far; the sums are kept in the parent's space, so
        /// that a transform with a parent also comes back exactly.</summary>
        internal static void Set(Transform target, Tween part, Vector3 value, bool last)
        {
            Blend b;
            if (!all.TryGetValue(target, out b)) all[target] = b = new Blend { origin = target.localPosition, written = target.localPosition };
            if (!target.localPosition.Equals(b.written)) b.origin += target.localPosition - b.written;
            Vector3 scale = target.parent == null ? Vector3.one : target.parent.lossyScale;
            value = new Vector3(Divide(value.x, scale.x), Divide(value.y, scale.y), Divide(value.z, scale.z));
            if (last)
            {
                b.parts.Remove(part);
                b.settled += value;
            }
            else b.parts[part] = value;
            Vector3 sum = b.settled;
            foreach (Vector3 v in b.parts.Values) sum += v;
            target.localPosition = b.written = b.origin + sum;
        }

        static float Divide(float value, float by) { return by == 0f ? 0f : value / by; }

        /// <summary>After each frame: forgets transforms with no running blendable move.</summary>
        internal static void Release()
        {
            foreach (var pair in new List<KeyValuePair<Transform, Blend>>(all))
                if (pair.Value.parts.Count == 0 || pair.Key == null) all.Remove(pair.Key);
        }
    }
}
