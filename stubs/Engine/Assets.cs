// Stand-in for Unity's asset and built-in component types (blank art and sound, state-only renderers,
// animation, particles, colliders, camera, canvas), UnityEngine.Events, U2D, Rendering, Playables and the attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float a, float b) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float h) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int a, int b) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t, Type u) { m_Type0 = t; m_Type1 = u; }
    }

    public enum QueueMode { CompleteOthers, PlayNow }
    public enum PlayMode { StopSameLayer, StopAll }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }
    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int l, int r, int t, int b) { left = l; right = r; top = t; bottom = b; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        public byte[] bytes => data;
        public override string ToString() => text;
    }
    public class Font : Object { }
    /// <summary>
    /// Any name yields a new shader here, unlike Unity, whose Shader.Find gives null when no shader
    /// has that name.
    /// </summary>
    public class Shader : Object { public static Shader Find(string n) => new Shader { name = n }; }
    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Material() { }
        public Material(Shader s) { shader = s; }
        public Material(Material m) { shader = m?.shader; color = m?.color ?? Color.white; }
    }
    public class Texture : Object
    {
        public int widthValue, heightValue;
        public int width => widthValue;
        public int height => heightValue;
        public FilterMode filterMode { get; set; }
        public WrapMode wrapMode { get; set; }
    }
    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int w, int h) { widthValue = w; heightValue = h; }
        /// <summary>Reads the size from a PNG or JPEG header; the pixels are not decoded (nothing is drawn).</summary>
        public bool LoadImage(byte[] d)
        {
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P')
            {
                widthValue = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                heightValue = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return true;
            }
            if (d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 8 < d.Length;)
            {
                if (d[i] != 0xFF) return false;
                int marker = d[i + 1], len = d[i + 2] << 8 | d[i + 3];
                if (marker >= 0xC0 && marker <= 0xC3)
                {
                    heightValue = d[i + 5] << 8 | d[i + 6]; widthValue = d[i + 7] << 8 | d[i + 8];
                    return true;
                }
                i += 2 + len;
            }
            return false;
        }
    }
    public class Sprite : Object
    {
        public Texture2D textureValue;
        public Rect rectValue;
        public Texture2D texture => textureValue;
        public Rect rect => rectValue;
        /// <summary>
        /// Bounds here assume 100 pixels per unit and a centred pivot, whereas Unity uses the
        /// sprite's own pixels per unit and pivot; both Create overloads drop those arguments.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rectValue.width / 100f, rectValue.height / 100f, 0));
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot) => new Sprite { textureValue = t, rectValue = r, name = t?.name ?? "" };
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot, float pixelsPerUnit) => Create(t, r, pivot);
    }
    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 c, Vector3 s) { center = c; size = s; }
        public Vector3 extents => size * 0.5f;
    }
    public class AudioClip : Object
    {
        public float lengthValue;
        public float length => lengthValue;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, mute, playOnAwake;
        [NonSerialized] float endsAt = -1;
        public bool isPlaying => endsAt >= 0 && (loop || Time.time < endsAt);
        public float time { get; set; }
        public void Play() => endsAt = Time.time + (clip?.length ?? 0);
        public void Stop() => endsAt = -1;
        public void Pause() => endsAt = -1;
        /// <summary>
        /// PlayOneShot has an empty body here, so no sound starts; Unity plays the clip alongside
        /// the current one.
        /// </summary>
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float v) { }
    }

    public class Animation : Behaviour
    {
        [NonSerialized] string playing;
        public bool isPlaying => playing != null;
        public bool Play() => Play("");
        /// <summary>
        /// Any clip name is recorded and true is returned, while Unity's Play returns false when no
        /// such clip exists.
        /// </summary>
        public bool Play(string clip) { playing = clip; return true; }
        public void Stop() => playing = null;
        public bool IsPlaying(string clip) => playing == clip;
    }
    public class Animator : Behaviour
    {
        /// <summary>
        /// Parameters are only stored here, and no state machine runs on them as in Unity's
        /// Animator.
        /// </summary>
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed = 1f;
        public void SetTrigger(string n) => parameters[n] = true;
        public void ResetTrigger(string n) => parameters.Remove(n);
        public void SetBool(string n, bool v) => parameters[n] = v;
        public void SetInteger(string n, int v) => parameters[n] = v;
        public void SetFloat(string n, float v) => parameters[n] = v;
        public void Play(string state) => parameters["state"] = state;
    }

    public class ParticleSystem : Component
    {
        public struct MainModule { public Color startColor { get; set; } }
        public struct ShapeModule { public float radius { get; set; } }
        [NonSerialized] bool playing;
        /// <summary>
        /// Each read returns a fresh struct, so values set on main or shape are lost; in Unity the
        /// module writes through to the particle system.
        /// </summary>
        public MainModule main => new MainModule();
        public ShapeModule shape => new ShapeModule();
        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
        public void Pause() => playing = false;
        public void Clear() { }
        public void Emit(int count) { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public Material material;
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        internal virtual bool OverlapPoint(Vector2 p) => false;
        protected float Scale => Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y));
        protected Vector2 Center => (Vector2)transform.position + offset * Scale;
    }
    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override bool OverlapPoint(Vector2 p) => Vector2.Distance(p, Center) <= radius * Scale;
    }
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        /// <summary>
        /// Both axes scale by the larger absolute lossy scale and rotation is ignored, whereas
        /// Unity scales width and height separately and rotates the box.
        /// </summary>
        internal override bool OverlapPoint(Vector2 p) =>
            Math.Abs(p.x - Center.x) <= size.x * Scale / 2 && Math.Abs(p.y - Center.y) <= size.y * Scale / 2;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Color backgroundColor;
        public static Camera main
        {
            get
            {
                // When no live camera has the MainCamera tag this creates one, unlike Unity, where
                // Camera.main gives null.
                var c = Stubs.Engine.LiveComponents(typeof(Camera)).Cast<Camera>().FirstOrDefault(x => x.CompareTag("MainCamera"));
                if (c != null) return c;
                var go = new GameObject("Main Camera") { tag = "MainCamera" };
                return go.AddComponent<Camera>();
            }
        }
        /// <summary>Screen and world coincide: nothing is drawn, so a press is given in world units.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
        public Vector3 WorldToScreenPoint(Vector3 p) => p;
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public int sortingOrder;
        public bool overrideSorting;
        public string sortingLayerName = "Default";
        public RenderMode renderMode;
        public Camera worldCamera;
        public float planeDistance = 100f;
        public float scaleFactor = 1f;
    }
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
    }

    public class AssetBundle : Object
    {
        static readonly Dictionary<string, AssetBundle> loaded = new Dictionary<string, AssetBundle>();
        /// <summary>A bundle file on disk opens as a bundle whose assets are blank placeholders.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            if (loaded.ContainsKey(path)) { Debug.LogError("The AssetBundle can't be loaded because another with the same files is already loaded."); return null; }
            return loaded[path] = new AssetBundle { name = Path.GetFileName(path) };
        }
        public T LoadAsset<T>(string name) where T : Object => (T)Resources.Blank(typeof(T), name);
        public void Unload(bool all)
        {
            // Only the path registration is dropped, so the file can load again; Unity's
            // Unload(true) also destroys assets loaded from the bundle.
            foreach (var k in loaded.Where(kv => kv.Value == (object)this).Select(kv => kv.Key).ToList()) loaded.Remove(k);
        }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        [NonSerialized] readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
        /// <summary>A blank atlas answers every name with a blank sprite.</summary>
        public Sprite GetSprite(string n)
        {
            if (n == null) return null;
            // A repeated name gets the cached instance, whereas Unity's GetSprite returns a new
            // clone on each call.
            if (!sprites.TryGetValue(n, out var s)) sprites[n] = s = new Sprite { name = n + "(Clone)" };
            return s;
        }
        public int spriteCount => sprites.Count;
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }
}

namespace UnityEngine.Playables
{
    public struct Playable
    {
        internal double timeValue;
        public double time => timeValue;
    }
    public static class PlayableExtensions
    {
        public static void SetTime(this Playable p, double t) => p.timeValue = t;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 a);
    public delegate void UnityAction<T0, T1>(T0 a, T1 b);
    public delegate void UnityAction<T0, T1, T2>(T0 a, T1 b, T2 c);

    public abstract class UnityEventBase
    {
        [NonSerialized] protected readonly List<Delegate> listeners = new List<Delegate>();
        public void RemoveAllListeners() => listeners.Clear();
        /// <summary>
        /// Always 0 here; Unity counts the listeners saved with the event.
        /// </summary>
        public int GetPersistentEventCount() => 0;
    }
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction a) => listeners.Add(a);
        public void RemoveListener(UnityAction a) => listeners.Remove(a);
        public void Invoke() { foreach (UnityAction d in listeners.ToArray()) d(); }
    }
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> a) => listeners.Add(a);
        public void RemoveListener(UnityAction<T0> a) => listeners.Remove(a);
        public void Invoke(T0 a) { foreach (UnityAction<T0> d in listeners.ToArray()) d(a); }
    }
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> a) => listeners.Add(a);
        public void RemoveListener(UnityAction<T0, T1> a) => listeners.Remove(a);
        public void Invoke(T0 a, T1 b) { foreach (UnityAction<T0, T1> d in listeners.ToArray()) d(a, b); }
    }
}
