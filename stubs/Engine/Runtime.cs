// The engine stand-in's own control (namespace Stubs): the frame loop on a fixed clock, the life cycle,
// coroutines, Instantiate's copy of serialized state, placeholders and the log. Unity has no word for these.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Stubs
{
    public static class Engine
    {
        public const float FrameTime = 1f / 30f;
        public static event Action OnFrame;
        public static event Action OnLateFrame;
        /// <summary>Lines written by Debug.Log and friends; by default printed to standard output.</summary>
        public static Action<string> LogSink = Console.WriteLine;
        public static readonly List<string> Errors = new List<string>();
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested;
        public static bool DebugBuild;

        static string dataDir;
        public static string DataDir
        {
            get => dataDir ??= Environment.GetEnvironmentVariable("GAME_DATA_DIR") is string s && s != ""
                ? s : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-data");
            set { dataDir = value; PlayerPrefs.Reload(); }
        }
        static string resourcesRoot;
        public static string ResourcesRoot
        {
            get => resourcesRoot ??= Path.Combine(AppContext.BaseDirectory, "Resources");
            set => resourcesRoot = value;
        }

        internal static float time, unscaledTime;
        internal static int frame;
        static readonly List<Component> all = new List<Component>();
        static readonly HashSet<Component> awoken = new HashSet<Component>(), started = new HashSet<Component>();
        class Timer { public float due, repeat = -1; public bool endOfFrame; public Action act; public MonoBehaviour owner; public string method; }
        static readonly List<Timer> timers = new List<Timer>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Clears all objects, scenes, timers and the clock (tests start each run here).</summary>
        public static void Reset()
        {
            foreach (var c in all.ToArray()) c.destroyed = true;
            all.Clear(); awoken.Clear(); started.Clear(); timers.Clear();
            Coroutines.Clear(); SceneRegistry.Clear(); Resources.Clear(); InputState.Clear();
            OnFrame = null; OnLateFrame = null; Errors.Clear(); OpenedUrls.Clear(); QuitRequested = false;
            time = unscaledTime = 0; frame = 0;
            UnityEngine.SceneManagement.SceneManager.ClearEvents();
            ResetStatics();
        }

        // A new run of the app starts with every static field of the game and the stand-ins as it was at first:
        // Objects are gone, collections that began empty are emptied, other values are put back.
        static List<(FieldInfo field, object value)> statics;
        static readonly object Empty = new object();
        static readonly Type[] core = { typeof(Engine), typeof(Coroutines), typeof(Cloner), typeof(Placeholders), typeof(SceneRegistry), typeof(InputState) };
        static void ResetStatics()
        {
            if (statics == null)
            {
                statics = new List<(FieldInfo, object)>();
                // Load the game's assemblies now, before their code runs, so their first values are the ones kept.
                var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
                var seen = new HashSet<string>();
                while (queue.Count > 0)
                    foreach (var r in queue.Dequeue().GetReferencedAssemblies())
                        if (seen.Add(r.Name) && !r.Name.StartsWith("System") && !r.Name.StartsWith("Microsoft") && !r.Name.StartsWith("xunit"))
                            try { queue.Enqueue(Assembly.Load(r)); } catch (Exception) { }
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies().Where(a => a == typeof(Object).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == "Stubs")))
                    foreach (var t in SafeTypes(a).Where(t => !t.ContainsGenericParameters && !core.Contains(t.DeclaringType ?? t)))
                        foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            if (f.IsLiteral || f.IsInitOnly) continue;
                            object v;
                            try { v = f.GetValue(null); } catch { continue; }
                            statics.Add((f, v is ICollection c && c.Count == 0 ? Empty : v));
                        }
            }
            foreach (var (f, v) in statics)
            {
                if (typeof(Object).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
                else if (v == Empty) { if (f.GetValue(null) is IList l) l.Clear(); else if (f.GetValue(null) is IDictionary d) d.Clear(); else f.SetValue(null, null); }
                else f.SetValue(null, v);
            }
        }
        internal static IEnumerable<Type> SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        /// <summary>Runs one frame and advances the clock by FrameTime.</summary>
        public static void Step()
        {
            frame++;
            // The clock moves by a fixed FrameTime every frame, with only time scaled by
            // Time.timeScale, unlike Unity, where the length of a frame comes from the real clock.
            time += FrameTime * Time.timeScale; unscaledTime += FrameTime;
            InputState.BeginFrame();
            SceneRegistry.ProcessPending();
            foreach (var c in all.ToArray())
                if (c is MonoBehaviour b && awoken.Contains(b) && !started.Contains(b) && b.isActiveAndEnabled)
                {
                    started.Add(b);
                    Call(b, "Start");
                }
            foreach (var c in all.ToArray())
                if (c is MonoBehaviour b && started.Contains(b) && b.isActiveAndEnabled) Call(b, "Update");
            RunTimers(false);
            Safe(() => OnFrame?.Invoke());
            Coroutines.Resume(false);
            foreach (var c in all.ToArray())
                if (c is MonoBehaviour b && started.Contains(b) && b.isActiveAndEnabled) Call(b, "LateUpdate");
            Safe(() => OnLateFrame?.Invoke());
            Coroutines.Resume(true);
            RunTimers(true);
        }
        /// <summary>Runs frames for the given engine seconds.</summary>
        public static void Run(float seconds)
        {
            int n = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < n; i++) Step();
        }
        /// <summary>Runs frames until the condition holds or the engine seconds run out; true if it held.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds = 30f)
        {
            for (int i = 0; i * FrameTime < seconds; i++) { if (condition()) return true; Step(); }
            return condition();
        }

        static void Safe(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }
        static void RunTimers(bool endOfFrame)
        {
            foreach (var t in timers.ToArray())
            {
                if (t.endOfFrame != endOfFrame || t.due > time + 1e-6f || !timers.Contains(t)) continue;
                if (t.owner is object && (t.owner.destroyed)) { timers.Remove(t); continue; }
                if (t.repeat >= 0) t.due += Math.Max(t.repeat, FrameTime); else timers.Remove(t);
                if (t.owner is object && !t.owner.isActiveAndEnabled && t.method != null) continue;
                if (t.method != null) Safe(() => Call(t.owner, t.method)); else Safe(t.act);
            }
        }
        internal static void Schedule(float delay, bool endOfFrame, Action act) =>
            timers.Add(new Timer { due = time + delay, endOfFrame = endOfFrame, act = act });
        internal static void Invoke(MonoBehaviour owner, string method, float delay, float repeat) =>
            timers.Add(new Timer { due = time + delay, repeat = repeat, owner = owner, method = method });
        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            timers.RemoveAll(t => t.owner == (object)owner && t.method != null && (method == null || t.method == method));
        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            timers.Any(t => t.owner == (object)owner && t.method == method);

        internal static void Register(Component c) => all.Add(c);
        internal static IEnumerable<Component> LiveComponents(Type t) =>
            all.Where(c => !c.destroyed && t.IsInstanceOfType(c) && !c.gameObject.RootIsAsset);
        internal static bool IsAwake(Component c) => awoken.Contains(c);

        public static MethodInfo FindMethod(Type type, string name)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && m == null && t != typeof(object); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                return methods[(type, name)] = m;
            }
        }
        internal static void Call(Component c, string name, object arg = null)
        {
            var m = FindMethod(c.GetType(), name);
            if (m == null) return;
            try
            {
                var r = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
                // Any message that returns an IEnumerator is started as a coroutine here,
                // including Awake, Update or LateUpdate, whereas Unity runs only some messages,
                // such as Start, that way.
                if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        internal static void Awaken(Component c)
        {
            if (c.destroyed || !awoken.Add(c)) return;
            if (c is MonoBehaviour) Call(c, "Awake");
            if (c is Behaviour b && b.enabledValue && !c.destroyed && c.gameObject.activeInHierarchy) Enable(b);
        }
        internal static void Enable(Behaviour b) { if (b is MonoBehaviour) Call(b, "OnEnable"); }
        internal static void Disable(Behaviour b) { if (b is MonoBehaviour && awoken.Contains(b)) Call(b, "OnDisable"); }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
            {
                if (c.destroyed) continue;
                if (!awoken.Contains(c)) Awaken(c);
                else if (c is Behaviour b && b.enabledValue) Enable(b);
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }
        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is Behaviour b && b.enabledValue) Disable(b);
                if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }
        internal static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (awoken.Contains(c) && c is MonoBehaviour) Call(c, "OnDestroy");
            c.destroyed = true;
            if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); CancelInvoke(mb, null); }
            all.Remove(c); awoken.Remove(c); started.Remove(c);
        }

        /// <summary>Sends OnApplicationPause/OnApplicationQuit/OnApplicationFocus to every live script.</summary>
        public static void Broadcast(string message, object arg = null)
        {
            foreach (var c in all.ToArray())
                if (c is MonoBehaviour b && awoken.Contains(b) && !b.destroyed) Call(b, message, arg);
        }
    }

    public static class Coroutines
    {
        enum Wait { Frame, Seconds, EndOfFrame, Routine, Operation }
        class Routine
        {
            public MonoBehaviour owner; public Coroutine handle; public IEnumerator root; public string method;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public Wait wait; public float until; public int frame; public Coroutine other; public AsyncOperation op;
        }
        static readonly List<Routine> running = new List<Routine>();

        internal static void Clear() => running.Clear();
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator e, string method)
        {
            if (e == null) return null;
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var r = new Routine { owner = owner, root = e, method = method, handle = new Coroutine() };
            r.stack.Push(e);
            running.Add(r);
            Advance(r);
            return r.handle;
        }
        internal static void Stop(MonoBehaviour owner, Coroutine c) => Finish(running.Where(r => r.owner == (object)owner && r.handle == c));
        internal static void Stop(MonoBehaviour owner, IEnumerator e) => Finish(running.Where(r => r.owner == (object)owner && r.root == e));
        internal static void Stop(MonoBehaviour owner, string m) => Finish(running.Where(r => r.owner == (object)owner && r.method == m));
        internal static void StopAll(MonoBehaviour owner) => Finish(running.Where(r => r.owner == (object)owner));
        static void Finish(IEnumerable<Routine> rs)
        {
            foreach (var r in rs.ToArray()) { running.Remove(r); r.handle.done = true; }
        }

        internal static void Resume(bool endOfFrame)
        {
            foreach (var r in running.ToArray())
            {
                if (!running.Contains(r)) continue;
                bool ready = r.wait switch
                {
                    Wait.Frame => !endOfFrame && Engine.frame > r.frame,
                    Wait.Seconds => !endOfFrame && Engine.time + 1e-6f >= r.until,
                    Wait.EndOfFrame => endOfFrame,
                    Wait.Routine => !endOfFrame && (r.other == null || r.other.done),
                    Wait.Operation => !endOfFrame && r.op.isDone,
                    _ => false
                };
                if (ready) Advance(r);
            }
        }

        static void Advance(Routine r)
        {
            while (r.stack.Count > 0)
            {
                if (r.owner.destroyed) { Finish(new[] { r }); return; }
                var top = r.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(new[] { r }); return; }
                if (!running.Contains(r)) return;
                if (!moved) { r.stack.Pop(); continue; }
                var cur = top.Current;
                r.frame = Engine.frame;
                switch (cur)
                {
                    case WaitForSeconds ws: r.wait = Wait.Seconds; r.until = Engine.time + ws.seconds; return;
                    // This case is matched before the IEnumerator case, so a realtime wait ends on
                    // the scaled clock plus waitTime. Unity counts it on the unscaled clock, which
                    // ignores Time.timeScale.
                    case WaitForSecondsRealtime wr: r.wait = Wait.Seconds; r.until = Engine.time + wr.waitTime; return;
                    case WaitForEndOfFrame _: r.wait = Wait.EndOfFrame; return;
                    case Coroutine c: if (c.done) continue; r.wait = Wait.Routine; r.other = c; return;
                    case AsyncOperation op: r.wait = Wait.Operation; r.op = op; return;
                    case IEnumerator nested: r.stack.Push(nested); continue;
                    default: r.wait = Wait.Frame; return;
                }
            }
            running.Remove(r);
            r.handle.done = true;
        }
    }

    /// <summary>Instantiate: copies a hierarchy with its components' serialized state.</summary>
    public static class Cloner
    {
        static readonly Assembly engineAssembly = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldStays, Action<Transform> after)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // A non-GameObject, non-Component Object is copied shallowly, so its
                // reference-type fields are shared with the original. Unity's Instantiate copies
                // the serialized state instead.
                var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var root = Copy(srcGo, map, pairs, parent?.gameObject.scene);
            foreach (var (s, d) in pairs) CopyFields(s, d, map);
            root.name = srcGo.name + "(Clone)";
            root.transform.SetParentRaw(parent);
            if (parent == null) root.MoveToScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene());
            // With worldStays, only the world position is carried over. Rotation and scale keep
            // their local values, whereas Unity keeps the whole world pose.
            if (worldStays && parent != null) root.transform.position = srcGo.transform.position;
            after?.Invoke(root.transform);
            if (root.activeInHierarchy) Engine.Activate(root);
            return (Object)map[original];
        }

        static GameObject Copy(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs, UnityEngine.SceneManagement.Scene? scene)
        {
            var go = new GameObject(src.name, src.transform is RectTransform, scene)
            { IsPlaceholder = src.IsPlaceholder, tag = src.tag, layer = src.layer };
            go.activeSelfValue = src.activeSelfValue;
            map[src] = go;
            var st = src.transform; var dt = go.transform;
            map[st] = dt;
            dt.localPositionValue = st.localPositionValue; dt.localRotationValue = st.localRotationValue; dt.localScaleValue = st.localScaleValue;
            if (st is RectTransform sr && dt is RectTransform dr)
            { dr.anchorMinValue = sr.anchorMinValue; dr.anchorMaxValue = sr.anchorMaxValue; dr.sizeDeltaValue = sr.sizeDeltaValue; dr.pivotValue = sr.pivotValue; }
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)d).enabledValue = b.enabledValue;
                go.Attach(d);
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (var child in st.children)
                Copy(child.gameObject, map, pairs, scene).transform.SetParentRaw(dt);
            return go;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsLiteral) continue;
                    if (t.Assembly != engineAssembly && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    yield return f;
                }
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                var v = CopyValue(f.GetValue(src), f.FieldType, map, f.DeclaringType.Assembly == engineAssembly, out bool skip);
                if (!skip) f.SetValue(dst, v);
            }
        }

        static object CopyValue(object v, Type type, Dictionary<object, object> map, bool engineType, out bool skip)
        {
            skip = false;
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            // A UnityEvent becomes a fresh empty instance, so its listeners are dropped. Unity's
            // Instantiate copies the persistent listeners set in the inspector.
            if (v is UnityEngine.Events.UnityEventBase) return Activator.CreateInstance(t);
            if (v is Array a)
            {
                var et = t.GetElementType();
                var na = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), et, map, engineType, out _), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.GetGenericArguments()[0];
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) nl.Add(CopyValue(x, et, map, engineType, out _));
                return nl;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null && t.Assembly != typeof(object).Assembly)
            {
                var n = Activator.CreateInstance(t, true);
                CopyFields(v, n, map);
                return n;
            }
            if (engineType) return v;
            skip = true;
            return null;
        }
    }

    /// <summary>What stands for scenes and prefabs that are not written.</summary>
    public static class Placeholders
    {
        static readonly Assembly engineAssembly = typeof(Object).Assembly;
        [ThreadStatic] static int depth;
        static readonly Type[] blankAssets = { typeof(Sprite), typeof(UnityEngine.U2D.SpriteAtlas), typeof(Font), typeof(AudioClip),
            typeof(Material), typeof(Texture), typeof(Texture2D), typeof(ScriptableObject) };

        public static Transform Child(Transform parent, string name)
        {
            var go = new GameObject(name, true, parent.gameObject.scene) { IsPlaceholder = true };
            go.transform.SetParentRaw(parent);
            if (go.activeInHierarchy) Engine.Activate(go);
            return go.transform;
        }

        /// <summary>Fills a project component's null serialized fields, as the missing scene or prefab would have.</summary>
        internal static void Fill(Component c)
        {
            if (c.GetType().Assembly == engineAssembly) return;
            foreach (var f in Cloner.SerializedFields(c.GetType()))
            {
                if (f.GetValue(c) is object cur && !(cur is Object co && co == null)) continue;
                var v = Make(c, f.FieldType, f.Name);
                if (v != null) f.SetValue(c, v);
            }
        }

        static object Make(Component owner, Type t, string name)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(t) && !t.IsAbstract) return Activator.CreateInstance(t);
            if (t.IsAbstract || t.IsInterface) return null;
            if (t == typeof(GameObject)) return Child(owner.transform, name).gameObject;
            if (typeof(Transform).IsAssignableFrom(t)) return Child(owner.transform, name);
            if (blankAssets.Any(b => b.IsAssignableFrom(t))) return Resources.Blank(t, name);
            if (typeof(Component).IsAssignableFrom(t))
            {
                // A reference back to a class that an enclosing object carries points at that object.
                for (var up = owner.transform; up != null && t.Assembly != engineAssembly; up = up.parent)
                    if (up.gameObject.GetComponentRaw(t) is Component mine) return mine;
                if (depth > 6) return null;
                if (t.Assembly != engineAssembly && !owner.gameObject.RootIsAsset)
                {
                    var live = owner.gameObject.GetComponentRaw(t) ?? Engine.LiveComponents(t).FirstOrDefault(x => x.gameObject.scene == owner.gameObject.scene)
                        ?? Engine.LiveComponents(t).FirstOrDefault();
                    if (live != null) return live;
                }
                depth++;
                try { return Child(owner.transform, name).gameObject.AddComponent(t); }
                finally { depth--; }
            }
            if (!typeof(Object).IsAssignableFrom(t) && t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null)
                return Activator.CreateInstance(t);
            return null;
        }
    }
}
