// Stand-in for Unity's engine services: scenes (SceneManager, made from the start's scene table),
// Resources (src/Resources text files, blank art, placeholder prefabs), PlayerPrefs in a file, Application,
// Time, Input, Physics2D, Debug, Screen, SystemInfo and the coroutine yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Stubs
{
    /// <summary>The scene table (scene name → the classes on its root "GameObject") and the loaded scenes.</summary>
    public static class SceneRegistry
    {
        internal class Data { public string name; public int handle; public bool loaded; public readonly List<GameObject> roots = new List<GameObject>(); }
        static readonly Dictionary<string, Type[]> table = new Dictionary<string, Type[]>();
        /// <summary>Called after a scene's roots are made and before they wake: adds what the code needs of the scene.</summary>
        public static Action<Scene> OnBuild;
        internal static readonly Dictionary<int, Data> scenes = new Dictionary<int, Data>();
        static readonly List<int> loadOrder = new List<int>();
        static int nextHandle = 1, activeHandle;
        static Data building;
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();

        public static void Register(string sceneName, params Type[] rootClasses) => table[sceneName] = rootClasses;
        public static bool IsRegistered(string sceneName) => table.ContainsKey(sceneName);

        internal static Scene DontDestroyScene => Get(-1, "DontDestroyOnLoad");
        internal static Scene AssetScene => Get(-2, "Assets");
        static Scene Get(int h, string name)
        {
            if (!scenes.ContainsKey(h)) scenes[h] = new Data { name = name, handle = h, loaded = true };
            return new Scene(h);
        }
        internal static Scene SceneForNewObjects => building != null ? new Scene(building.handle) : ActiveScene;
        internal static Scene ActiveScene
        {
            get
            {
                if (!scenes.ContainsKey(activeHandle)) { var d = NewScene("Untitled"); activeHandle = d.handle; }
                return new Scene(activeHandle);
            }
        }
        internal static Data Of(Scene s) => scenes.TryGetValue(s.handle, out var d) ? d : null;
        internal static IEnumerable<Data> Loaded => loadOrder.Select(h => scenes[h]).Where(d => d.loaded);

        internal static void AddRoot(GameObject go) { var d = Of(go.sceneValue); if (d != null && !d.roots.Contains(go)) d.roots.Add(go); }
        internal static void RemoveRoot(GameObject go) => Of(go.sceneValue)?.roots.Remove(go);
        /// <summary>The root objects of every loaded scene and of DontDestroyOnLoad.</summary>
        public static IEnumerable<GameObject> AllRoots() =>
            Loaded.Concat(new[] { Of(DontDestroyScene) }).SelectMany(d => d.roots.ToArray()).Where(g => !g.destroyed);

        internal static void Clear()
        {
            scenes.Clear(); loadOrder.Clear(); pending.Clear(); building = null; activeHandle = 0;
        }
        static Data NewScene(string name)
        {
            var d = new Data { name = name, handle = nextHandle++, loaded = true };
            scenes[d.handle] = d; loadOrder.Add(d.handle);
            return d;
        }

        internal static AsyncOperation Queue(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            pending.Add((name, mode, op));
            return op;
        }
        internal static void ProcessPending()
        {
            foreach (var p in pending.ToArray())
            {
                if (!p.op.allowSceneActivation) { p.op.progressValue = 0.9f; continue; }
                pending.Remove(p);
                Load(p.name, p.mode);
                p.op.SetDone();
            }
        }

        /// <summary>Loads a scene now, as the player does at start.</summary>
        public static void Load(string name, LoadSceneMode mode)
        {
            if (!table.TryGetValue(name, out var classes))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it is not in the scene table.");
                return;
            }
            if (mode == LoadSceneMode.Single)
                foreach (var d in Loaded.ToArray()) Unload(d);
            var s = NewScene(name);
            building = s;
            var go = new GameObject("GameObject", true) { IsPlaceholder = true };
            go.activeSelfValue = false;
            var comps = classes.Select(t => { var c = (Component)Activator.CreateInstance(t, true); go.Attach(c); return c; }).ToList();
            var canvas = new GameObject("Canvas", true) { IsPlaceholder = true };
            canvas.AddComponent<Canvas>();
            var scalerType = Type.GetType("UnityEngine.UI.CanvasScaler, Stubs");
            if (scalerType != null) canvas.AddComponent(scalerType);
            var es = new GameObject("EventSystem", true) { IsPlaceholder = true };
            var esType = Type.GetType("UnityEngine.EventSystems.EventSystem, Stubs");
            if (esType != null) es.AddComponent(esType);
            foreach (var c in comps) Placeholders.Fill(c);
            OnBuild?.Invoke(new Scene(s.handle));
            building = null;
            var old = ActiveScene;
            if (mode == LoadSceneMode.Single) activeHandle = s.handle;
            go.SetActive(true);
            if (mode == LoadSceneMode.Single) SceneManager.RaiseActiveChanged(old, new Scene(s.handle));
            SceneManager.RaiseLoaded(new Scene(s.handle), mode);
        }
        internal static void Unload(Data d)
        {
            foreach (var r in d.roots.ToArray()) r.DestroyNow();
            d.loaded = false;
            loadOrder.Remove(d.handle);
            SceneManager.RaiseUnloaded(new Scene(d.handle));
            if (activeHandle == d.handle)
                activeHandle = Loaded.Select(x => x.handle).FirstOrDefault();
        }
        internal static bool SetActive(Scene s)
        {
            var d = Of(s);
            if (d == null || !d.loaded || d.handle < 0) return false;
            var old = ActiveScene;
            activeHandle = d.handle;
            if (old.handle != d.handle) SceneManager.RaiseActiveChanged(old, s);
            return true;
        }
    }

    /// <summary>What the player (or a test) pressed; read by UnityEngine.Input in the next frame.</summary>
    public static class InputState
    {
        static bool pressNext, releaseNext, escapeNext;
        internal static bool down, held, up, escape;
        internal static Vector3 mouse;
        /// <summary>A finger press at a world position: down in the next frame, up in the one after.</summary>
        public static void PressAt(Vector3 position) { mouse = position; pressNext = true; }
        public static void PressEscape() => escapeNext = true;
        internal static void BeginFrame()
        {
            down = pressNext; escape = escapeNext; up = releaseNext;
            if (up) held = false;
            if (down) held = true;
            releaseNext = pressNext; pressNext = false; escapeNext = false;
        }
        internal static void Clear() { pressNext = releaseNext = escapeNext = down = held = up = escape = false; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly int handle;
        internal Scene(int h) { handle = h; }
        Stubs.SceneRegistry.Data D => Stubs.SceneRegistry.Of(this);
        public string name => D?.name;
        public bool isLoaded => D != null && D.loaded;
        public bool IsValid() => D != null && D.loaded;
        public int rootCount => D?.roots.Count ?? 0;
        /// <summary>
        /// This gives the registry's handle, counted from 1 in load order, not the index in the
        /// build settings that Unity returns.
        /// </summary>
        public int buildIndex => handle;
        public GameObject[] GetRootGameObjects() => D?.roots.Where(g => !g.destroyed).ToArray() ?? new GameObject[0];
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event Events.UnityAction<Scene> sceneUnloaded;
        public static event Events.UnityAction<Scene, Scene> activeSceneChanged;
        internal static void RaiseLoaded(Scene s, LoadSceneMode m) => sceneLoaded?.Invoke(s, m);
        internal static void RaiseUnloaded(Scene s) => sceneUnloaded?.Invoke(s);
        internal static void RaiseActiveChanged(Scene a, Scene b) => activeSceneChanged?.Invoke(a, b);
        internal static void ClearEvents() { sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }

        public static int sceneCount => Stubs.SceneRegistry.Loaded.Count();
        public static Scene GetSceneAt(int i) => new Scene(Stubs.SceneRegistry.Loaded.ElementAt(i).handle);
        public static Scene GetActiveScene() => Stubs.SceneRegistry.ActiveScene;
        public static bool SetActiveScene(Scene s) => Stubs.SceneRegistry.SetActive(s);
        public static Scene GetSceneByName(string name) =>
            new Scene(Stubs.SceneRegistry.Loaded.FirstOrDefault(d => d.name == name)?.handle ?? 0);
        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
        public static void LoadScene(string name, LoadSceneMode mode) => Stubs.SceneRegistry.Queue(name, mode);
        public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(name, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode) => Stubs.SceneRegistry.Queue(name, mode);
        [Obsolete] public static bool UnloadScene(string name)
        {
            var d = Stubs.SceneRegistry.Loaded.FirstOrDefault(x => x.name == name);
            if (d != null) Stubs.SceneRegistry.Unload(d);
            return d != null;
        }
        public static AsyncOperation UnloadSceneAsync(string name)
        {
            var op = new AsyncOperation();
            UnloadScene(name);
            // The scene is unloaded at once and the operation is already done when returned,
            // unlike Unity, which unloads over later frames.
            op.SetDone();
            return op;
        }
    }
}

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction { internal bool done; }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float s) { seconds = s; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime; readonly float until;
        public WaitForSecondsRealtime(float t) { waitTime = t; until = Time.unscaledTime + t; }
        public override bool keepWaiting => Time.unscaledTime < until;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> f; public WaitUntil(Func<bool> f) { this.f = f; }
        public override bool keepWaiting => !f();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> f; public WaitWhile(Func<bool> f) { this.f = f; }
        public override bool keepWaiting => f();
    }
    public class AsyncOperation : YieldInstruction
    {
        volatile bool done;
        internal float progressValue;
        public bool isDone => done;
        public float progress => done ? 1f : progressValue;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        /// <summary>Marks the operation finished and raises completed (stand-ins that subclass it call this).</summary>
        protected internal void SetDone() { if (done) return; done = true; completed?.Invoke(this); }
    }
    public class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }

    public static class Time
    {
        public static float time => Stubs.Engine.time;
        /// <summary>
        /// deltaTime is always the fixed FrameTime times timeScale, so every frame reports the same
        /// length.
        /// </summary>
        public static float deltaTime => Stubs.Engine.FrameTime * timeScale;
        public static float unscaledTime => Stubs.Engine.unscaledTime;
        public static float unscaledDeltaTime => Stubs.Engine.FrameTime;
        /// <summary>
        /// This reads the simulated unscaled clock, not wall time as in Unity, so it stays 0 until
        /// Step runs.
        /// </summary>
        public static float realtimeSinceStartup => Stubs.Engine.unscaledTime;
        /// <summary>
        /// This clock is not reset when a scene loads, unlike Unity's; it equals time since the
        /// last Engine.Reset.
        /// </summary>
        public static float timeSinceLevelLoad => Stubs.Engine.time;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount => Stubs.Engine.frame;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static Dictionary<string, Type> scripts;
        internal static void Clear() => cache.Clear();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            // One prefab a path, whichever type asks for it, as in Unity.
            bool prefab = typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || (type == typeof(Object) && path.StartsWith("Prefabs/"));
            string key = path + "|" + (prefab ? "prefab" : type.Name);
            if (cache.TryGetValue(key, out var hit) && hit != null) return Pick(hit, type);
            // A path with no file still gives an object: a text asset, a placeholder prefab or a
            // blank asset. Unity returns null for a path that does not exist.
            var made = Make(path, type);
            if (made != null) cache[key] = made;
            return made == null ? null : Pick(made, type);
        }
        static Object Pick(Object o, Type type) =>
            o is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : o;

        static Object Make(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (type == typeof(Object) || type == typeof(TextAsset))
                foreach (var ext in new[] { ".json", ".txt", ".csv", ".bytes" })
                {
                    var f = Path.Combine(Stubs.Engine.ResourcesRoot, path + ext);
                    if (File.Exists(f)) return new TextAsset(File.ReadAllBytes(f)) { name = name };
                }
            if (type == typeof(TextAsset)) return null;
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || (type == typeof(Object) && path.StartsWith("Prefabs/")))
                return Prefab(path, name, typeof(Component).IsAssignableFrom(type) ? type : null);
            if (type == typeof(Object))
                type = path.StartsWith("SpriteAtlas/") || path.EndsWith("Atlas") ? typeof(U2D.SpriteAtlas)
                    : path.StartsWith("sounds/") ? typeof(AudioClip) : path.StartsWith("Fonts/") ? typeof(Font) : null;
            return type == null || type.IsAbstract ? null : Blank(type, name);
        }

        static GameObject Prefab(string path, string name, Type type)
        {
            if (scripts == null)
                scripts = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Stubs.Engine.SafeTypes)
                    .Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType && t.Assembly != typeof(Object).Assembly)
                    .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());
            if (type == null) scripts.TryGetValue(name, out type);
            var go = new GameObject(name, true, Stubs.SceneRegistry.AssetScene) { IsPlaceholder = true, isAsset = true };
            if (type != null && !type.IsAbstract) go.AddComponent(type);
            return go;
        }

        internal static Object Blank(Type type, string name)
        {
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        /// <summary>
        /// The result always holds exactly one element, which may be null, unlike Unity, which
        /// returns every asset under the folder.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object => new[] { Load<T>(path) };
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            // The asset is loaded synchronously right here, and only isDone waits for the next
            // frame's timers.
            var r = new ResourceRequest { asset = Load<T>(path) };
            Stubs.Engine.Schedule(0, false, r.SetDone);
            return r;
        }
        /// <summary>
        /// Nothing is unloaded here, and the operation is returned already done.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.SetDone(); return op; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> data;
        static string File => Path.Combine(Stubs.Engine.DataDir, "PlayerPrefs.json");
        static Dictionary<string, JsonElement> D
        {
            get
            {
                if (data != null) return data;
                data = System.IO.File.Exists(File)
                    ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, JsonElement>();
                return data;
            }
        }
        internal static void Reload() => data = null;
        /// <summary>
        /// Every Set writes the whole JSON file to disk at once, unlike Unity, which writes on Save
        /// or at quit.
        /// </summary>
        static void Set(string key, object v) { D[key] = JsonSerializer.SerializeToElement(v); Save(); }
        public static void SetInt(string key, int v) => Set(key, new Dictionary<string, int> { ["i"] = v });
        public static void SetFloat(string key, float v) => Set(key, new Dictionary<string, float> { ["f"] = v });
        public static void SetString(string key, string v) => Set(key, new Dictionary<string, string> { ["s"] = v ?? "" });
        static bool Get(string key, string kind, out JsonElement e)
        {
            e = default;
            return D.TryGetValue(key, out var o) && o.TryGetProperty(kind, out e);
        }
        public static int GetInt(string key, int def = 0) => Get(key, "i", out var e) ? e.GetInt32() : def;
        public static float GetFloat(string key, float def = 0f) => Get(key, "f", out var e) ? e.GetSingle() : def;
        public static string GetString(string key, string def = "") => Get(key, "s", out var e) ? e.GetString() : def;
        public static bool HasKey(string key) => D.ContainsKey(key);
        public static void DeleteKey(string key) { if (D.Remove(key)) Save(); }
        public static void DeleteAll() { D.Clear(); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Stubs.Engine.DataDir);
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(D));
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum SystemLanguage { English = 10, Japanese = 22 }

    public static class Application
    {
        static string Dir(string sub) { var d = Path.Combine(Stubs.Engine.DataDir, sub); Directory.CreateDirectory(d); return d; }
        public static string persistentDataPath => Dir("persistent");
        public static string temporaryCachePath => Dir("cache");
        public static string dataPath => Dir("data");
        public static string streamingAssetsPath => Dir("streaming");
        /// <summary>
        /// These values are fixed, so code always sees an Android player with Japanese as the
        /// system language, outside the editor.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string version => "1.0.0";
        public static string identifier => "com.example.game";
        public static string productName => "Game";
        public static string companyName => "Company";
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static SystemLanguage systemLanguage => SystemLanguage.Japanese;
        public static int targetFrameRate { get; set; } = 30;
        /// <summary>
        /// No browser opens here; the URL is only recorded in Engine.OpenedUrls and logged.
        /// </summary>
        public static void OpenURL(string url) { Stubs.Engine.OpenedUrls.Add(url); Debug.Log("OpenURL " + url); }
        /// <summary>
        /// The app does not stop here; this only sets Engine.QuitRequested and logs the call.
        /// </summary>
        public static void Quit() { Stubs.Engine.QuitRequested = true; Debug.Log("Application.Quit"); }
    }

    public static class Debug
    {
        public static bool isDebugBuild => Stubs.Engine.DebugBuild;
        static void Write(string s) => Stubs.Engine.LogSink?.Invoke(s);
        public static void Log(object m) => Write(m?.ToString() ?? "Null");
        public static void Log(object m, Object ctx) => Log(m);
        public static void LogFormat(string f, params object[] a) => Log(string.Format(f, a));
        public static void LogWarning(object m) => Write("Warning: " + m);
        public static void LogWarning(object m, Object ctx) => LogWarning(m);
        public static void LogWarningFormat(string f, params object[] a) => LogWarning(string.Format(f, a));
        /// <summary>
        /// Besides logging, each error is appended to Engine.Errors, which is cleared on Reset.
        /// </summary>
        public static void LogError(object m) { Stubs.Engine.Errors.Add(m?.ToString()); Write("Error: " + m); }
        public static void LogError(object m, Object ctx) => LogError(m);
        public static void LogErrorFormat(string f, params object[] a) => LogError(string.Format(f, a));
        public static void LogException(Exception e) => LogError("Exception: " + e);
        public static void Assert(bool c) { if (!c) LogError("Assertion failed"); }
    }

    public enum KeyCode { None = 0, Escape = 27, Space = 32, Return = 13 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch { public int fingerId; public Vector2 position; public TouchPhase phase; }

    public static class Input
    {
        public static Vector3 mousePosition => Stubs.InputState.mouse;
        /// <summary>
        /// Only the left button (0) is simulated, and any other button always reads false.
        /// </summary>
        public static bool GetMouseButtonDown(int b) => b == 0 && Stubs.InputState.down;
        public static bool GetMouseButton(int b) => b == 0 && Stubs.InputState.held;
        public static bool GetMouseButtonUp(int b) => b == 0 && Stubs.InputState.up;
        /// <summary>
        /// Only Escape can ever read true here, so every other key always reads false.
        /// </summary>
        public static bool GetKeyDown(KeyCode k) => k == KeyCode.Escape && Stubs.InputState.escape;
        // A press is a finger on the screen: a touch that begins in its first frame and ends in the next.
        public static int touchCount => Stubs.InputState.down || Stubs.InputState.up ? 1 : 0;
        public static Touch GetTouch(int i) => i == 0 && touchCount == 1
            ? new Touch { position = Stubs.InputState.mouse, phase = Stubs.InputState.down ? TouchPhase.Began : TouchPhase.Ended }
            : throw new ArgumentException("Index out of bounds.");
        public static bool multiTouchEnabled { get; set; } = true;
    }

    public static class Physics2D
    {
        public static Collider2D OverlapPoint(Vector2 p) =>
            Stubs.Engine.LiveComponents(typeof(Collider2D)).Cast<Collider2D>().LastOrDefault(c => c.isActiveAndEnabled && c.OverlapPoint(p));
    }

    public static class Screen
    {
        /// <summary>
        /// The size and dpi are fixed and do not follow any real window.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static float dpi => 440;
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Stand-in Device";
        public static string operatingSystem => "Android OS 12 / API-31 (stand-in)";
        public static string deviceUniqueIdentifier => "stand-in-device";
    }

    /// <summary>
    /// The body is empty here, so nothing vibrates.
    /// </summary>
    public static class Handheld { public static void Vibrate() { } }
}
