// Stand-in for DOTween (Demigiant), namespace DG.Tweening: tweens, sequences, eases, loops and the static DOTween /
// DOVirtual fronts. Tweens start by themselves and are advanced every frame by a hidden "[DOTween]" object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Imitates DOTween in managed code. Tweens and sequences are plain objects that Add puts on a
    /// static active list, and a hidden DontDestroyOnLoad object calls DOTween.Update every frame.
    /// That update advances each unkilled tween on the list by scaled or unscaled frame time, then
    /// drops the killed ones. Goto maps the elapsed time to a loop and a position, eases it and
    /// passes it to Apply. A Sequence's Apply in turn drives the tweens that Insert took off the
    /// active list.
    /// </summary>
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { Linear, InSine, OutSine, InQuad, OutQuad, InOutQuad, InExpo, OutExpo, InBack, OutBack, InOutBack, OutElastic }
    public enum LoopType { Restart, Yoyo }
    public enum LogBehaviour { ErrorsOnly }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal TweenCallback onStart, onEnd; // onEnd: a DelayedCall's own callback, which OnComplete does not replace
        internal object id, target;
        internal float duration, delay, elapsed, delayElapsed; // duration holds the speed until startup when speed based
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool isRelative, isSpeedBased, isFrom, ignoreTimeScale, started, killed, ended;

        internal abstract void Startup();
        internal abstract void Apply(float easedPosition);

        public float Duration(bool includeLoops = true) => !includeLoops ? duration : loops < 0 ? float.PositiveInfinity : duration * loops;

        // Puts the tween at `time` seconds after its delay; true once past the end of the last loop.
        internal bool Goto(float time)
        {
            bool done = duration <= 0 || (loops >= 0 && time >= duration * loops);
            int loop = done ? Math.Max(loops, 1) - 1 : (int)(time / duration);
            float position = done ? 1 : (time - loop * duration) / duration;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) position = 1 - position;
            Apply(Eases.Evaluate(ease, position));
            return done;
        }

        internal void Advance(float dt)
        {
            // Safe mode: a destroyed target ends the tween silently.
            if (target is UnityEngine.Object o && o == null) { killed = true; return; }
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
            }
            if (!Safe(StartOnce) || killed) return;
            elapsed += dt;
            bool done = false;
            if (!Safe(() => done = Goto(elapsed))) return;
            if (done) End();
        }

        void StartOnce()
        {
            if (started) return;
            started = true;
            Startup();
            Call(onStart);
        }

        internal void Kill(bool complete)
        {
            if (killed) return;
            // Marked first, so a callback that kills the same tween again does not come back here.
            killed = true;
            if (complete && loops >= 0 && !(target is UnityEngine.Object o && o == null)
                && Safe(() => { StartOnce(); Goto(Duration()); }))
                End();
        }

        void End()
        {
            killed = true;
            Call(onEnd);
            Call(onComplete);
        }

        // An exception from a target or a callback ends this tween only, as DOTween's safe mode does.
        bool Safe(Action action)
        {
            try { action(); return true; }
            catch (Exception e)
            {
                killed = true;
                Debug.LogWarning("DOTween: a tween was killed by an error in its target or callback: " + e);
                return false;
            }
        }

        internal void Call(TweenCallback callback)
        {
            if (callback != null) Safe(() => callback());
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void SetFrom(bool relative);
    }

    // A tween of one value of type T (float, Vector2, Vector3 or Color) through a getter and a setter.
    internal sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        T startValue, endValue;
        internal Func<T, T, T> adjustEnd; // e.g. rotations take the shortest way

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration)
        {
            this.getter = getter; this.setter = setter; this.endValue = endValue; this.duration = duration;
        }

        internal override void Startup()
        {
            if (!isFrom)
            {
                startValue = getter();
                if (isRelative) endValue = (T)Values.Add(startValue, endValue);
            }
            if (adjustEnd != null) endValue = adjustEnd(startValue, endValue);
            if (isSpeedBased) duration = duration > 0 ? Values.Distance(startValue, endValue) / duration : 0;
        }

        internal override void Apply(float t) => setter((T)Values.Lerp(startValue, endValue, t));

        // From(): the given value becomes the start, applied at once, and the current value the end.
        internal override void SetFrom(bool relative)
        {
            T current = getter();
            startValue = relative ? (T)Values.Add(current, endValue) : endValue;
            endValue = current;
            isFrom = true;
            setter(startValue);
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        float lastAppendAt;

        internal Sequence() { ease = Ease.Linear; }

        public Sequence Append(Tween t) { lastAppendAt = duration; return Insert(duration, t); }
        public Sequence Join(Tween t) => Insert(lastAppendAt, t);

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.active.Remove(t); // the sequence drives it from now on
            items.Add(new KeyValuePair<float, Tween>(atPosition, t));
            duration = Math.Max(duration, atPosition + t.delay + t.Duration());
            return this;
        }

        internal override void Startup() { }

        internal override void Apply(float position)
        {
            float time = position * duration;
            foreach (var item in items)
            {
                Tween t = item.Value;
                float local = time - item.Key - t.delay;
                if (local < 0 && !t.started) continue;
                if (!t.started) { t.started = true; t.Startup(); t.Call(t.onStart); }
                if (t.Goto(Math.Max(local, 0)) && !t.ended) { t.ended = true; t.Call(t.onComplete); }
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();
        static DOTweenComponent driver;
        static int driverFrame;

        /// <summary>
        /// Returns nothing in this stub, unlike DOTween, whose Init returns an IDOTweenInit that
        /// can be used to set capacities.
        /// </summary>
        public static void Init(bool recycleAllByDefault = false, bool useSafeMode = true, LogBehaviour logBehaviour = LogBehaviour.ErrorsOnly)
        {
            EnsureDriver(); // recycling and logging do not apply here; safe mode is always on
        }

        public static Sequence Sequence() => Add(new Sequence());

        /// <summary>
        /// Only the Vector3 overload exists in this stub; DOTween also has To overloads for float,
        /// Vector2, Color and other types.
        /// </summary>
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => Make(getter, setter, endValue, duration, null);

        internal static TweenerCore<T> Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, object target)
            => Add(new TweenerCore<T>(getter, setter, endValue, duration) { target = target });

        internal static T Add<T>(T t) where T : Tween
        {
            EnsureDriver();
            active.Add(t);
            return t;
        }

        // Kills the tweens whose id equals targetOrId, or whose target is that very object; complete first
        // jumps them to their end and fires OnComplete. Returns how many were killed.
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) return 0;
            int count = 0;
            foreach (Tween t in active.ToArray())
            {
                if (t.killed || !((t.id != null && targetOrId.Equals(t.id)) || ReferenceEquals(targetOrId, t.target))) continue;
                t.Kill(complete);
                count++;
            }
            active.RemoveAll(t => t.killed);
            return count;
        }

        // Kills every tween, firing nothing.
        public static void Clear(bool destroy = false)
        {
            // The destroy argument is ignored in this stub, unlike DOTween, where true also
            // destroys its gameObject and resets its initialization and settings.
            foreach (Tween t in active) t.killed = true;
            active.Clear();
        }

        // The driver runs if its Update ran this frame or the last one. One that stopped (destroyed, or left behind
        // when the engine was reset for a new run) is replaced, and the tweens it drove are dropped with it.
        static void EnsureDriver()
        {
            int frame = Time.frameCount;
            if (driver != null && frame >= driverFrame && frame - driverFrame <= 1) return;
            if (!ReferenceEquals(driver, null)) active.Clear();
            var go = new GameObject("[DOTween]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            driver = go.AddComponent<DOTweenComponent>();
            driverFrame = frame;
        }

        internal static void Update()
        {
            driverFrame = Time.frameCount;
            foreach (Tween t in active.ToArray())
                if (!t.killed) t.Advance(t.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
            active.RemoveAll(t => t.killed);
        }
    }

    // The engine calls Update every frame; it advances all tweens.
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        void Update() { DOTween.Update(); }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Sequence s = DOTween.Sequence();
            s.duration = delay;
            s.onEnd = callback;
            s.ignoreTimeScale = ignoreTimeScale;
            return s;
        }

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float value = from;
            return DOTween.Make(() => value, x => { value = x; onVirtualUpdate(x); }, to, duration, null);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.isRelative = isRelative; return t; }
        public static T SetSpeedBased<T>(this T t) where T : Tween { t.isSpeedBased = true; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        // loops -1 repeats forever.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T From<T>(this T t, bool isRelative = false) where T : Tweener
        {
            if (!t.started) t.SetFrom(isRelative);
            return t;
        }
    }

    // Standard easing equations over a normalized position 0..1.
    static class Eases
    {
        const float Back = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0) return 0;
            if (t >= 1) return 1;
            switch (ease)
            {
                case Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (-2 * t + 2) * (-2 * t + 2) / 2;
                case Ease.InExpo: return (float)Math.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return 1 - (float)Math.Pow(2, -10 * t);
                case Ease.InBack: return t * t * ((Back + 1) * t - Back);
                case Ease.OutBack: { float u = t - 1; return 1 + u * u * ((Back + 1) * u + Back); }
                case Ease.InOutBack:
                {
                    const float s = Back * 1.525f;
                    return t < 0.5f
                        ? (2 * t) * (2 * t) * ((s + 1) * 2 * t - s) / 2
                        : ((2 * t - 2) * (2 * t - 2) * ((s + 1) * (2 * t - 2) + s) + 2) / 2;
                }
                case Ease.OutElastic: return (float)(Math.Pow(2, -10 * t) * Math.Sin((10 * t - 0.75) * (2 * Math.PI / 3)) + 1);
                default: return t;
            }
        }
    }

    // Arithmetic on the tweened value types.
    static class Values
    {
        internal static object Lerp(object a, object b, float t)
        {
            switch (a)
            {
                case float f: return f + ((float)b - f) * t;
                case Vector2 v: return v + ((Vector2)b - v) * t;
                case Vector3 v: return v + ((Vector3)b - v) * t;
                case Color c:
                {
                    var d = (Color)b;
                    return new Color(c.r + (d.r - c.r) * t, c.g + (d.g - c.g) * t, c.b + (d.b - c.b) * t, c.a + (d.a - c.a) * t);
                }
                default: throw new NotSupportedException(a.GetType().Name);
            }
        }

        internal static object Add(object a, object b)
        {
            switch (a)
            {
                case float f: return f + (float)b;
                case Vector2 v: return v + (Vector2)b;
                case Vector3 v: return v + (Vector3)b;
                case Color c: { var d = (Color)b; return new Color(c.r + d.r, c.g + d.g, c.b + d.b, c.a + d.a); }
                default: throw new NotSupportedException(a.GetType().Name);
            }
        }

        internal static float Distance(object a, object b)
        {
            switch (a)
            {
                case float f: return Math.Abs((float)b - f);
                case Vector2 v: return ((Vector2)b - v).magnitude;
                case Vector3 v: return ((Vector3)b - v).magnitude;
                default: throw new NotSupportedException(a.GetType().Name);
            }
        }
    }
}
