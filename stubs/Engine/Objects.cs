// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform and RectTransform, with the life cycle, placeholders and Instantiate's copy of serialized state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Mimics Unity's object model in memory: each new GameObject registers as a scene root, keeps
    /// its components in a list that starts with its Transform, and passes activation changes to
    /// the stub engine's Activate and Deactivate. Placeholder GameObjects create the children and
    /// components they are asked for. Instantiate and Destroy hand off to the stub cloner and the
    /// stub scheduler.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum HideFlags { None = 0, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        [NonSerialized] internal string objName = "";
        [NonSerialized] internal bool destroyed;
        [NonSerialized] static int nextId;
        [NonSerialized] readonly int instanceId = ++nextId;

        public virtual string name { get => objName; set => objName = value; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => instanceId;
        public override string ToString() => $"{name} ({GetType().Name})";
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o is Object x && IsNull(x) && IsNull(this));
        public override int GetHashCode() => instanceId;

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static T Instantiate<T>(T original) where T : Object => (T)Stubs.Cloner.Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Stubs.Cloner.Clone(original, parent, worldPositionStays, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Instantiate(original, position, rotation, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Stubs.Cloner.Clone(original, parent, true, t => { t.position = position; t.rotation = rotation; });
        public static Object Instantiate(Object original) => Stubs.Cloner.Clone(original, null, false, null);
        public static Object Instantiate(Object original, Transform parent) => Stubs.Cloner.Clone(original, parent, false, null);
        public static Object Instantiate(Object original, Transform parent, bool stays) => Stubs.Cloner.Clone(original, parent, stays, null);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Stubs.Engine.Schedule(t, true, () => DestroyImmediate(obj));
        }
        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            // A Transform given here destroys its whole GameObject, unlike Unity, which refuses to
            // destroy a Transform component and logs an error.
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Transform tr) tr.gameObject.DestroyNow();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj.destroyed = true;
        }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.MoveToScene(Stubs.SceneRegistry.DontDestroyScene);
        }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) =>
            Stubs.Engine.LiveComponents(type).FirstOrDefault(c => c.gameObject.activeInHierarchy)
            ?? (type == typeof(GameObject) ? null : null);
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Stubs.Engine.LiveComponents(typeof(T)).Where(c => c.gameObject.activeInHierarchy).Cast<T>().ToArray();
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only constructs the object, unlike Unity, whose CreateInstance also calls Awake and
        /// OnEnable on the new instance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfValue = true;
        [NonSerialized] internal Transform transformValue;
        [NonSerialized] internal Scene sceneValue;
        /// <summary>Stands for scene or prefab content that is not written: answers for what it lacks.</summary>
        [NonSerialized] public bool IsPlaceholder;
        [NonSerialized] internal bool isAsset;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)))
        {
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        internal GameObject(string name, bool rect, Scene? scene = null)
        {
            objName = name;
            transformValue = rect ? new RectTransform() : new Transform();
            transformValue.gameObjectValue = this;
            components.Add(transformValue);
            sceneValue = scene ?? Stubs.SceneRegistry.SceneForNewObjects;
            Stubs.SceneRegistry.AddRoot(this);
        }

        public Transform transform => transformValue;
        public GameObject gameObject => this;
        public Scene scene => transform.root.gameObject.sceneValue;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => !destroyed && activeSelfValue && (transform.parent == null ? !RootIsAsset : transform.parent.gameObject.activeInHierarchy);
        internal bool RootIsAsset => transform.root.gameObject.isAsset;
        /// <summary>
        /// Compares strings only, so a tag that is not defined simply gives false, unlike Unity,
        /// which reports an error for an undefined tag.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (activeSelfValue == value || destroyed) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            bool now = activeInHierarchy;
            if (!was && now) Stubs.Engine.Activate(this);
            else if (was && !now) Stubs.Engine.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(transform is RectTransform)) ToRectTransform();
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (IsPlaceholder) Stubs.Placeholders.Fill(c);
            if (activeInHierarchy) Stubs.Engine.Awaken(c);
            return c;
        }
        // As in Unity, a UI component turns the object's Transform into a RectTransform.
        void ToRectTransform()
        {
            var old = transformValue;
            var t = new RectTransform { gameObjectValue = this, localPositionValue = old.localPositionValue, localRotationValue = old.localRotationValue, localScaleValue = old.localScaleValue };
            t.parentValue = old.parentValue;
            if (old.parentValue != null) old.parentValue.children[old.parentValue.children.IndexOf(old)] = t;
            foreach (var c in old.children) { c.parentValue = t; t.children.Add(c); }
            components[components.IndexOf(old)] = t;
            transformValue = t;
        }
        internal void Attach(Component c)
        {
            c.gameObjectValue = this;
            components.Add(c);
            Stubs.Engine.Register(c);
            foreach (RequireComponent r in c.GetType().GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { r.m_Type0, r.m_Type1 })
                    if (t != null && !t.IsAbstract && GetComponentRaw(t) == null) AddComponent(t);
        }

        internal Component GetComponentRaw(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public Component GetComponent(Type type)
        {
            var c = GetComponentRaw(type);
            if (c == null && IsPlaceholder && !destroyed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface)
                c = AddComponent(type);
            return c;
        }
        public T GetComponent<T>()
        {
            var c = GetComponent(typeof(T));
            return c == null ? default : (T)(object)c;
        }
        public Component GetComponent(string type) => components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            if (all.Length > 0) return all[0];
            return IsPlaceholder ? GetComponent<T>() : default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> list, bool inactive)
        {
            // Only the starting object's own active flag is checked, so a call on an object under
            // an inactive parent still returns components when includeInactive is false, unlike
            // Unity, which skips objects that are not active in the hierarchy.
            if (!inactive && !go.activeSelf) return;
            list.AddRange(go.components.Where(c => !c.destroyed).OfType<T>());
            foreach (var child in go.transform.children.ToArray()) Collect(child.gameObject, list, inactive);
        }
        /// <summary>
        /// Inactive GameObjects are searched as well, unlike Unity's GetComponentInParent without
        /// includeInactive, which returns only components on active objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.components.Where(x => !x.destroyed).OfType<T>().FirstOrDefault();
                if (c != null) return c;
            }
            return default;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return; // as in Unity, inactive objects get no messages
            bool found = false;
            foreach (var c in components.ToArray())
            {
                if (c.destroyed || !(c is MonoBehaviour)) continue;
                var m = Stubs.Engine.FindMethod(c.GetType(), methodName);
                if (m == null) continue;
                found = true;
                var ps = m.GetParameters();
                var r = m.Invoke(c, ps.Length == 0 ? null : new[] { value });
                if (r is IEnumerator e) ((MonoBehaviour)c).StartCoroutine(e);
            }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver on {name}");
        }

        /// <summary>
        /// Matches whole names only, so a path such as "a/b" finds nothing here, unlike Unity's
        /// GameObject.Find, which follows slash-separated paths.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var root in Stubs.SceneRegistry.AllRoots())
            {
                if (!root.activeInHierarchy) continue;
                if (root.name == name) return root;
                var t = root.transform.FindDeep(name);
                if (t != null) return t.gameObject;
            }
            return null;
        }

        internal void MoveToScene(Scene s)
        {
            Stubs.SceneRegistry.RemoveRoot(this);
            sceneValue = s;
            Stubs.SceneRegistry.AddRoot(this);
        }

        internal void RemoveComponent(Component c)
        {
            if (c.destroyed) return;
            if (activeInHierarchy && c is Behaviour b && b.enabledValue) Stubs.Engine.Disable(b);
            Stubs.Engine.DestroyComponent(c);
            components.Remove(c);
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            if (activeInHierarchy) Stubs.Engine.Deactivate(this);
            DestroyTree(this);
            transform.SetParentRaw(null);
            Stubs.SceneRegistry.RemoveRoot(this);
        }
        static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (var c in go.components.ToArray()) Stubs.Engine.DestroyComponent(c);
            go.destroyed = true;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectValue;
        public GameObject gameObject => gameObjectValue;
        public Transform transform => gameObjectValue?.transform;
        public override string name { get => gameObjectValue?.name; set => gameObjectValue.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type t) => gameObject.GetComponent(t);
        public Component GetComponent(string t) => gameObject.GetComponent(t);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public bool CompareTag(string t) => gameObject.tag == t;
        public void SendMessage(string m) => gameObject.SendMessage(m);
        public void SendMessage(string m, object v) => gameObject.SendMessage(m, v);
        public void SendMessage(string m, object v, SendMessageOptions o) => gameObject.SendMessage(m, v, o);
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool enabledValue = true;
        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (gameObject == null || !gameObject.activeInHierarchy) return;
                if (value) Stubs.Engine.Enable(this); else Stubs.Engine.Disable(this);
            }
        }
        public bool isActiveAndEnabled => enabledValue && !destroyed && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Stubs.Coroutines.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Stubs.Engine.FindMethod(GetType(), methodName);
            var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return Stubs.Coroutines.Start(this, e, methodName);
        }
        public void StopCoroutine(Coroutine c) => Stubs.Coroutines.Stop(this, c);
        public void StopCoroutine(IEnumerator e) => Stubs.Coroutines.Stop(this, e);
        public void StopCoroutine(string methodName) => Stubs.Coroutines.Stop(this, methodName);
        public void StopAllCoroutines() => Stubs.Coroutines.StopAll(this);
        public void Invoke(string methodName, float time) => Stubs.Engine.Invoke(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Stubs.Engine.Invoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Stubs.Engine.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Stubs.Engine.CancelInvoke(this, methodName);
        public bool IsInvoking(string methodName) => Stubs.Engine.IsInvoking(this, methodName);
        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentValue;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [NonSerialized] internal Vector3 localPositionValue;
        [NonSerialized] internal Quaternion localRotationValue = Quaternion.identity;
        [NonSerialized] internal Vector3 localScaleValue = Vector3.one;

        public Vector3 localPosition { get => localPositionValue; set => localPositionValue = value; }
        public Quaternion localRotation { get => localRotationValue; set => localRotationValue = value; }
        public Vector3 localScale { get => localScaleValue; set => localScaleValue = value; }
        public Vector3 localEulerAngles { get => localRotationValue.eulerAngles; set => localRotationValue = Quaternion.Euler(value); }
        public Quaternion rotation
        {
            get => parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue;
            set => localRotationValue = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue);
        public Vector3 position
        {
            get => parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue);
            set => localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value);
        }
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(rotation) * (p - position);
            var s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }
        public Vector3 forward => rotation * Vector3.forward;
        public void Translate(Vector3 d) => position += rotation * d;
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
        public void Rotate(Vector3 e) => localRotationValue = localRotationValue * Quaternion.Euler(e);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

        public Transform parent { get => parentValue; set => SetParent(value, true); }
        public Transform root => parentValue == null ? this : parentValue.root;
        public int childCount => children.Count;
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentValue) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError($"{name} can't be parented under its own child {p.name}"); return; }
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            SetParentRaw(p);
            // An object detached to the root is moved into the active scene, unlike Unity, where
            // SetParent(null) keeps the object in the scene it was already in.
            if (p == null) gameObject.MoveToScene(SceneManager.GetActiveScene());
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScaleValue = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
            }
            bool now = gameObject.activeInHierarchy;
            if (!was && now) Stubs.Engine.Activate(gameObject);
            else if (was && !now) Stubs.Engine.Deactivate(gameObject);
        }
        internal void SetParentRaw(Transform p)
        {
            if (parentValue != null) parentValue.children.Remove(this);
            else Stubs.SceneRegistry.RemoveRoot(gameObject);
            parentValue = p;
            if (p != null) p.children.Add(this);
            else if (!gameObject.destroyed) Stubs.SceneRegistry.AddRoot(gameObject);
        }
        public Transform GetChild(int index)
        {
            while (index >= children.Count && gameObject.IsPlaceholder && index < 64)
                Stubs.Placeholders.Child(this, "child" + children.Count);
            return children[index];
        }
        [Obsolete] public int GetChildCount() => childCount;
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                var next = t.children.FirstOrDefault(c => c.name == part);
                if (next == null)
                {
                    // Copies exist only once the code makes them: a placeholder makes no "X(Clone)".
                    if (!t.gameObject.IsPlaceholder || part.EndsWith("(Clone)")) return null;
                    next = Stubs.Placeholders.Child(t, part);
                }
                t = next;
            }
            return t;
        }
        internal Transform FindDeep(string name)
        {
            foreach (var c in children)
            {
                if (c.name == name && c.gameObject.activeInHierarchy) return c;
                var d = c.FindDeep(name);
                if (d != null) return d;
            }
            return null;
        }
        public int GetSiblingIndex() => parentValue == null ? 0 : parentValue.children.IndexOf(this);
        public void SetSiblingIndex(int i)
        {
            if (parentValue == null) return;
            parentValue.children.Remove(this);
            parentValue.children.Insert(Math.Max(0, Math.Min(i, parentValue.children.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentValue) if (t == p) return true; return false; }
        public void DetachChildren() { foreach (var c in children.ToArray()) c.SetParent(null); }
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        [NonSerialized] internal Vector2 anchorMinValue = new Vector2(0.5f, 0.5f), anchorMaxValue = new Vector2(0.5f, 0.5f);
        [NonSerialized] internal Vector2 sizeDeltaValue = new Vector2(100, 100), pivotValue = new Vector2(0.5f, 0.5f);
        public enum Axis { Horizontal, Vertical }
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
        public Vector2 sizeDelta { get => sizeDeltaValue; set => sizeDeltaValue = value; }
        public Vector2 anchorMin { get => anchorMinValue; set => anchorMinValue = value; }
        public Vector2 anchorMax { get => anchorMaxValue; set => anchorMaxValue = value; }
        public Vector2 pivot { get => pivotValue; set => pivotValue = value; }
        /// <summary>
        /// The setters of offsetMin and offsetMax ignore the value, unlike Unity, which changes
        /// anchoredPosition and sizeDelta to match; the getters use the same formula as Unity.
        /// </summary>
        public Vector2 offsetMin { get => anchoredPosition - Vector2.Scale(sizeDelta, pivot); set { } }
        public Vector2 offsetMax { get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); set { } }
        /// <summary>
        /// The size comes from sizeDelta alone, unlike Unity, where stretched anchors add a share
        /// of the parent's size; with anchors 0 to 1 under a 200-wide parent and sizeDelta.x of 0,
        /// Unity's width is 200 but this gives 0. SetSizeWithCurrentAnchors below writes sizeDelta
        /// directly for the same reason.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
        public void SetSizeWithCurrentAnchors(Axis axis, float size) =>
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        public void ForceUpdateRectTransforms() { }
    }
}
