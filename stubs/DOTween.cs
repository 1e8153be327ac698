// Stand-in for DOTween (Demigiant): tweens, sequences, eases, loops, callbacks and the shortcut extensions
// that src/ calls. Tweens run on the engine clock: a pump subscribed to Stubs.Engine.OnFrame advances every
// playing tween by Time.deltaTime (unscaled for DOVirtual.DelayedCall). As in DOTween's safe mode, a tween
// whose target was destroyed is killed, and an exception in a callback is logged instead of stopping the pump.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

// src/ imports this namespace without using anything from it.
namespace DG.Tweening.Plugins.Options { internal static class Placeholder { } }

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only eight ease types exist in this stub. DOTween's Ease enum has many more, such as
    /// InOutSine, OutExpo, OutElastic and OutBounce, and code using them would not compile against
    /// this stub.
    /// </summary>
    public enum Ease { Linear, InCirc, OutCirc, OutQuad, OutCubic, OutQuint, OutBack, InOutBack }
    public enum LoopType { Restart, Yoyo, Incremental }
    /// <summary>
    /// PathType has only CatmullRom here, while DOTween also offers Linear. DOPath in this stub
    /// ignores the value it is given.
    /// </summary>
    public enum PathType { CatmullRom }
    /// <summary>
    /// PathMode has only Full3D here, while DOTween also has Ignore, TopDown2D and Sidescroller2D.
    /// DOPath in this stub ignores it.
    /// </summary>
    public enum PathMode { Full3D }
    /// <summary>
    /// RotateMode has only Fast here, while DOTween also has FastBeyond360, WorldAxisAdd and
    /// LocalAxisAdd. DOLocalRotate in this stub ignores its mode argument and always turns each
    /// Euler angle the short way.
    /// </summary>
    public enum RotateMode { Fast }
    /// <summary>
    /// ScrambleMode has only None here, while DOTween also has All, Uppercase, Lowercase, Numerals
    /// and Custom. DOText in this stub ignores both scrambleMode and scrambleChars and never
    /// scrambles.
    /// </summary>
    public enum ScrambleMode { None }

    public abstract class Tween
    {
        public float timeScale = 1;
        internal object id, target;
        internal float duration, delay, delayElapsed, local, start;
        internal int loops = 1, loopIndex;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool relative, autoKill = true, playing = true, started, completed, killed, nested, unscaled, delayDone;
        internal TweenCallback onStart, onComplete, onKill, onDone;

        internal float Full => duration * loops;
        internal float Position => loopIndex * duration + local;
        internal bool TargetDead => target is UnityEngine.Object o && o == null;

        protected virtual void Startup() { }
        // f: progress through the current loop (0..1, already turned for Yoyo); loop: the loop's index.
        internal abstract void Render(float f, int loop);
        internal virtual void ResetValues() => Render(0, 0);

        float Map(int loop, float f) => loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - f : f;

        internal void Goto(int loop, float at)
        {
            if (!started)
            {
                started = true;
                Startup();
                Fire(onStart);
                if (killed) return;
            }
            for (; loopIndex < loop; loopIndex++)
            {
                Render(Map(loopIndex, 1), loopIndex);
                if (this is Sequence && loopType != LoopType.Yoyo) ResetValues();
                if (killed) return;
            }
            loopIndex = loop;
            local = at;
            Render(Map(loop, duration > 0 ? at / duration : 1), loop);
            if (killed) return;
            bool done = loops >= 0 && loop >= loops - 1 && at >= duration;
            if (done && !completed)
            {
                completed = true;
                if (!(DOTween.muted > 0 && this is Callback)) Fire(onDone);
                Fire(onComplete);
            }
            else if (!done) completed = false;
        }

        // Moves a nested tween to position p of its own timeline (loops included).
        internal void SetPos(float p)
        {
            if (p >= Full - 1e-4f) p = Full;
            int lp = duration > 0 ? Math.Min((int)(p / duration), loops - 1) : loops - 1;
            Goto(lp, duration > 0 ? Math.Min(p - lp * duration, duration) : 0);
        }

        internal void Rewind()
        {
            if (!started) return;
            loopIndex = 0;
            local = 0;
            completed = false;
            ResetValues();
        }

        internal void Advance(float dt)
        {
            dt *= timeScale;
            if (!delayDone)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
                delayDone = true;
            }
            int lp = started ? loopIndex : 0;
            float at = started ? local + dt : dt;
            if (duration <= 0) { lp = loops < 0 ? 0 : loops - 1; at = 0; }
            else
            {
                while (at >= duration && (loops < 0 || lp < loops - 1)) { at -= duration; lp++; }
                if (at > duration) at = duration;
            }
            Goto(lp, at);
            if (completed && autoKill) KillNow();
        }

        internal void Finish(bool withCallbacks)
        {
            if (loops < 0 || completed || killed) return;
            delayDone = true;
            if (!withCallbacks) DOTween.muted++;
            try { Goto(loops - 1, duration); }
            finally { if (!withCallbacks) DOTween.muted--; }
        }

        internal void KillNow()
        {
            if (killed) return;
            MarkKilled();
            Fire(onKill);
        }

        internal virtual void MarkKilled() { killed = true; playing = false; }

        internal static void Fire(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Debug.LogError("DOTween callback error: " + e); }
        }
    }

    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> apply; // eased progress, plus the loop index for Incremental loops

        protected override void Startup() => startup?.Invoke();

        internal override void Render(float f, int loop)
        {
            if (nested && TargetDead) return;
            apply(Eases.Eval(ease, f) + (loopType == LoopType.Incremental ? loop : 0));
        }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<Tween> children = new List<Tween>();
        float lastInsert, lastT = -1;

        internal Sequence() { ease = Ease.Linear; }

        internal Sequence Insert(float at, Tween t, bool join = true)
        {
            if (t == null || t.killed) return this;
            t.nested = true;
            t.start = at + t.delay;
            t.delay = 0;
            t.delayDone = true;
            if (t.loops < 0) t.loops = 1;
            children.Add(t);
            if (join) lastInsert = at;
            duration = Math.Max(duration, t.start + t.Full);
            return this;
        }

        internal override void Render(float f, int loop) =>
            RenderChildren(duration * Mathf.Clamp01(Eases.Eval(ease, f)), false);

        internal override void ResetValues() => RenderChildren(0, true);

        internal override void MarkKilled()
        {
            base.MarkKilled();
            foreach (var c in children) c.MarkKilled();
        }

        // Forward: children reached by t move to their place, in insertion order. Backward (rewinding, or
        // a Yoyo loop): started children move back, in reverse order; those before their start rewind.
        void RenderChildren(float t, bool rewinding)
        {
            if (!rewinding && t >= lastT)
            {
                for (int i = 0; i < children.Count && !killed; i++)
                {
                    var c = children[i];
                    if (t < c.start) continue;
                    float cp = Math.Min(t - c.start, c.Full);
                    if (c.started && cp == c.Position && (c.completed || cp < c.Full)) continue;
                    c.SetPos(cp);
                }
            }
            else
            {
                for (int i = children.Count - 1; i >= 0 && !killed; i--)
                {
                    var c = children[i];
                    if (!c.started) continue;
                    if (t <= c.start) c.Rewind();
                    else c.SetPos(Math.Min(t - c.start, c.Full));
                }
            }
            lastT = t;
        }

        internal void AddInterval(float interval) => duration += interval;
        internal float LastInsert => lastInsert;
    }

    sealed class Callback : Tween
    {
        internal override void Render(float f, int loop) { }
    }

    static class Eases
    {
        const float S = 1.70158f;

        internal static float Eval(Ease e, float x)
        {
            x = Mathf.Clamp01(x);
            float y = x - 1;
            switch (e)
            {
                case Ease.InCirc: return 1 - (float)Math.Sqrt(1 - x * x);
                case Ease.OutCirc: return (float)Math.Sqrt(1 - y * y);
                case Ease.OutQuad: return 1 - y * y;
                case Ease.OutCubic: return 1 + y * y * y;
                case Ease.OutQuint: return 1 + y * y * y * y * y;
                case Ease.OutBack: return 1 + (S + 1) * y * y * y + S * y * y;
                case Ease.InOutBack:
                    const float s2 = S * 1.525f;
                    float u = 2 * x;
                    if (u < 1) return u * u * ((s2 + 1) * u - s2) / 2;
                    u -= 2;
                    return (u * u * ((s2 + 1) * u + s2) + 2) / 2;
                default: return x;
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();
        // Stubs.Engine.Reset nulls static Object fields and drops OnFrame's handlers: a null session means the
        // pump must subscribe again and the tweens left from before the reset are dropped.
        static UnityEngine.Object session;
        internal static int muted; // > 0 while a Complete without callbacks runs: Sequence callbacks stay silent

        internal static T Add<T>(T t) where T : Tween
        {
            if (session is null)
            {
                foreach (var old in active) old.MarkKilled();
                active.Clear();
                session = new UnityEngine.Object();
                global::Stubs.Engine.OnFrame += Update;
            }
            active.Add(t);
            return t;
        }

        static void Update()
        {
            if (active.Count == 0) return;
            float dt = Time.deltaTime, udt = Time.unscaledDeltaTime;
            foreach (var t in active.ToArray())
            {
                if (t.killed || t.nested) continue;
                try
                {
                    if (t.TargetDead) t.KillNow();
                    else if (t.playing && !t.completed) t.Advance(t.unscaled ? udt : dt);
                }
                catch (Exception e)
                {
                    Debug.LogError("DOTween: tween killed after an error: " + e);
                    t.KillNow();
                }
            }
            active.RemoveAll(t => t.killed || t.nested);
        }

        static List<Tween> Find(object targetOrId)
        {
            var found = new List<Tween>();
            if (targetOrId == null) return found;
            foreach (var t in active)
                if (!t.killed && !t.nested && (ReferenceEquals(t.target, targetOrId) || ReferenceEquals(t.id, targetOrId)
                    || !(t.id is UnityEngine.Object) && Equals(t.id, targetOrId)))
                    found.Add(t);
            return found;
        }

        public static Sequence Sequence() => Add(new Sequence());

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
            Make(null, getter, setter, endValue, duration, (a, b, p) => a + (b - a) * p, (a, b) => a + b);

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            Make(null, getter, setter, endValue, duration, Lerp, null);

        public static int Kill(object targetOrId, bool complete = false)
        {
            var found = Find(targetOrId);
            foreach (var t in found)
            {
                if (complete) t.Finish(false);
                t.KillNow();
            }
            return found.Count;
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false) =>
            Find(targetOrId).Exists(t => !alsoCheckIfIsPlaying || (t.playing && !t.completed));

        internal static int Complete(object targetOrId, bool withCallbacks)
        {
            var found = Find(targetOrId);
            foreach (var t in found) TweenExtensions.Complete(t, withCallbacks);
            return found.Count;
        }

        internal static Tweener Make<T>(object target, DOGetter<T> get, DOSetter<T> set, T end, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            var tw = new Tweener { target = target, duration = duration };
            T a = default, b = default;
            tw.startup = () => { a = get(); b = tw.relative && add != null ? add(a, end) : end; };
            tw.apply = p => set(lerp(a, b, p));
            return Add(tw);
        }

        internal static float Lerp(float a, float b, float p) => a + (b - a) * p;
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float p) => a + (b - a) * p;
        internal static Color Lerp(Color a, Color b, float p) =>
            new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p);
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var s = DOTween.Sequence();
            s.AddInterval(delay);
            s.onDone = callback;
            s.unscaled = ignoreTimeScale;
            return s;
        }
    }

    public static class TweenSettingsExtensions
    {
        static bool Dead(Tween t) => t == null || t.killed;

        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (!Dead(t)) t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween => SetLoops(t, loops, LoopType.Restart);
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (Dead(t) || t.started) return t;
            t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            t.loopType = loopType;
            return t;
        }
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!Dead(t) && !t.started) { t.delay = delay; t.delayDone = false; }
            return t;
        }
        public static T SetId<T>(this T t, object objectId) where T : Tween { if (!Dead(t)) t.id = objectId; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            if (!Dead(t) && !t.started) t.relative = isRelative;
            return t;
        }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            if (!Dead(t)) t.autoKill = autoKillOnCompletion;
            return t;
        }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (!Dead(t)) t.onStart = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (!Dead(t)) t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (!Dead(t)) t.onKill = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) => Dead(s) || s.started ? s : s.Insert(s.duration, t);
        public static Sequence Join(this Sequence s, Tween t) => Dead(s) || s.started ? s : s.Insert(s.LastInsert, t);
        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (!Dead(s) && !s.started) s.AddInterval(interval);
            return s;
        }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (Dead(s) || s.started || callback == null) return s;
            return s.Insert(s.duration, new Callback { onDone = callback }, false);
        }
    }

    public static class TweenExtensions
    {
        static bool Usable(Tween t) => t != null && !t.killed && !t.nested;

        public static T Play<T>(this T t) where T : Tween { if (Usable(t)) t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { if (Usable(t)) t.playing = false; return t; }
        public static bool IsPlaying(this Tween t) => Usable(t) && t.playing && !t.completed;
        public static float Duration(this Tween t, bool includeLoops = true) =>
            t == null || t.killed ? 0 : !includeLoops ? t.duration : t.loops < 0 ? float.PositiveInfinity : t.Full;

        public static void Kill(this Tween t, bool complete = false)
        {
            if (!Usable(t)) return;
            if (complete) t.Finish(false);
            t.KillNow();
        }

        public static void Complete(this Tween t, bool withCallbacks = false)
        {
            if (!Usable(t)) return;
            t.Finish(withCallbacks);
            if (t.completed && t.autoKill) t.KillNow();
        }

        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (!Usable(t)) return;
            t.Rewind();
            t.delayElapsed = 0;
            t.delayDone = !includeDelay || t.delay <= 0;
            t.playing = true;
        }
    }

    public static class ShortcutExtensions
    {
        static float Snap(float v, bool snapping) => snapping ? (float)Math.Round(v) : v;
        static Vector3 Snap(Vector3 v, bool snapping) =>
            snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;

        static Tweener Vec(Transform t, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration, bool snapping) =>
            DOTween.Make(t, get, v => set(Snap(v, snapping)), end, duration, DOTween.Lerp, (a, b) => a + b);

        static Tweener Axis(Transform t, DOGetter<float> get, DOSetter<float> set, float end, float duration, bool snapping) =>
            DOTween.Make(t, get, v => set(Snap(v, snapping)), end, duration, DOTween.Lerp, (a, b) => a + b);

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            Vec(t, () => t.position, v => t.position = v, endValue, duration, snapping);

        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
            Axis(t, () => t.position.y, y => { var p = t.position; p.y = y; t.position = p; }, endValue, duration, snapping);

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            Vec(t, () => t.localPosition, v => t.localPosition = v, endValue, duration, snapping);

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
            Axis(t, () => t.localPosition.x, x => { var p = t.localPosition; p.x = x; t.localPosition = p; }, endValue, duration, snapping);

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
            Axis(t, () => t.localPosition.y, y => { var p = t.localPosition; p.y = y; t.localPosition = p; }, endValue, duration, snapping);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            Vec(t, () => t.localScale, v => t.localScale = v, endValue, duration, false);

        public static Tweener DOScale(this Transform t, float endValue, float duration) =>
            DOScale(t, new Vector3(endValue, endValue, endValue), duration);

        // Fast mode: each Euler angle turns the short way; Incremental loops keep adding that turn.
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 from = default, turn = default;
            var tw = new Tweener { target = t, duration = duration };
            tw.startup = () =>
            {
                from = t.localRotation.eulerAngles;
                var end = tw.relative ? from + endValue : endValue;
                turn = new Vector3(Turn(from.x, end.x), Turn(from.y, end.y), Turn(from.z, end.z));
            };
            tw.apply = p => t.localRotation = Quaternion.Euler(from + turn * p);
            return DOTween.Add(tw);
        }

        static float Turn(float a, float b)
        {
            float d = (b - a) % 360f;
            return d > 180 ? d - 360 : d < -180 ? d + 360 : d;
        }

        // Shakes the local position through vibrato*duration random points (weaker and weaker with fadeOut)
        // and ends where it began.
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            Vector3 origin = default;
            Vector3[] pts = null;
            var tw = new Tweener { target = t, duration = duration, ease = Ease.Linear };
            tw.startup = () =>
            {
                origin = t.localPosition;
                int n = Math.Max(2, (int)(vibrato * duration));
                pts = new Vector3[n + 1];
                float angle = UnityEngine.Random.Range(0f, 360f);
                for (int i = 1; i < n; i++)
                {
                    angle += 180 + UnityEngine.Random.Range(-randomness, randomness);
                    float r = angle * Mathf.PI / 180, k = fadeOut ? 1 - (float)i / n : 1;
                    pts[i] = new Vector3(Mathf.Cos(r), Mathf.Sin(r), 0) * (strength * k);
                }
            };
            tw.apply = p =>
            {
                float x = Mathf.Clamp01(p) * (pts.Length - 1);
                int i = Math.Min((int)x, pts.Length - 2);
                t.localPosition = Snap(origin + DOTween.Lerp(pts[i], pts[i + 1], x - i), snapping);
            };
            return DOTween.Add(tw);
        }

        // numJumps arcs of height jumpPower on top of a straight move to endValue.
        public static Sequence DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration,
            bool snapping = false)
        {
            Vector3 from = default;
            int jumps = Math.Max(1, numJumps);
            var tw = new Tweener { target = t, duration = duration, ease = Ease.Linear };
            tw.startup = () => from = t.localPosition;
            tw.apply = p =>
            {
                var v = DOTween.Lerp(from, endValue, p);
                float u = p >= 1 ? 0 : p * jumps - (float)Math.Floor(p * jumps);
                v.y += jumpPower * 4 * u * (1 - u);
                t.localPosition = Snap(v, snapping);
            };
            var s = DOTween.Sequence();
            s.target = t;
            return s.Append(DOTween.Add(tw));
        }

        // Catmull-Rom curve from the current position through the waypoints, at even speed along the chords.
        public static Tweener DOPath(this Transform t, Vector3[] path, float duration, PathType pathType, PathMode pathMode,
            int resolution = 10)
        {
            // pathType, pathMode and resolution are unused in this stub. The speed follows the
            // straight chord lengths between waypoints. DOTween uses resolution to subdivide a
            // Catmull-Rom curve when measuring it.
            Vector3[] pts = null;
            float[] at = null;
            var tw = new Tweener { target = t, duration = duration };
            tw.startup = () =>
            {
                pts = new Vector3[path.Length + 1];
                pts[0] = t.position;
                Array.Copy(path, 0, pts, 1, path.Length);
                at = new float[pts.Length];
                for (int i = 1; i < pts.Length; i++) at[i] = at[i - 1] + Vector3.Distance(pts[i - 1], pts[i]);
            };
            tw.apply = p =>
            {
                int last = pts.Length - 1;
                float d = Mathf.Clamp01(p) * at[last];
                int i = 0;
                while (i < last - 1 && d > at[i + 1]) i++;
                if (last == 0) { t.position = pts[0]; return; }
                float len = at[i + 1] - at[i], u = len > 0 ? (d - at[i]) / len : 1;
                Vector3 p0 = pts[Math.Max(i - 1, 0)], p1 = pts[i], p2 = pts[i + 1], p3 = pts[Math.Min(i + 2, last)];
                t.position = 0.5f * (2 * p1 + (p2 - p0) * u + (2 * p0 - 5 * p1 + 4 * p2 - p3) * (u * u)
                    + (3 * p1 - p0 - 3 * p2 + p3) * (u * u * u));
            };
            return DOTween.Add(tw);
        }

        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            DOTween.Make(g, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, endValue, duration, DOTween.Lerp, null);

        public static Tweener DOColor(this Graphic g, Color endValue, float duration) =>
            DOTween.Make(g, () => g.color, c => g.color = c, endValue, duration, DOTween.Lerp, null);

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) =>
            DOTween.Make(g, () => g.alpha, a => g.alpha = a, endValue, duration, DOTween.Lerp, null);

        public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration) =>
            DOTween.Make(r, () => r.color, c => r.color = c, endValue, duration, DOTween.Lerp, null);

        public static Tweener DOFillAmount(this Image i, float endValue, float duration) =>
            DOTween.Make(i, () => i.fillAmount, f => i.fillAmount = f, Mathf.Clamp01(endValue), duration, DOTween.Lerp, null);

        // Types endValue over the old text: the first characters become the new text's, the rest stay the old
        // text's. With richTextEnabled, tags are written whole and take no time.
        public static Tweener DOText(this Text text, string endValue, float duration, bool richTextEnabled = true,
            ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null) =>
            DOTween.Make(text, () => text.text ?? "", s => text.text = s, endValue ?? "", duration,
                (a, b, p) => Typed(a, b, p, richTextEnabled), null);

        static string Typed(string from, string to, float p, bool rich)
        {
            int visible = 0;
            for (int i = 0; i < to.Length; i++)
            {
                int close = rich && to[i] == '<' ? to.IndexOf('>', i) : -1;
                if (close > 0) i = close; else visible++;
            }
            int n = (int)Math.Round(visible * Mathf.Clamp01(p)), shown = 0, end = 0;
            var sb = new StringBuilder();
            for (; end < to.Length; end++)
            {
                int close = rich && to[end] == '<' ? to.IndexOf('>', end) : -1;
                if (close > 0) { sb.Append(to, end, close - end + 1); end = close; continue; }
                if (shown == n) break;
                sb.Append(to[end]);
                shown++;
            }
            if (from.Length > sb.Length) sb.Append(from, sb.Length, from.Length - sb.Length);
            return sb.ToString();
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static int DOComplete(this Component target, bool withCallbacks = false) => DOTween.Complete(target, withCallbacks);
    }
}
