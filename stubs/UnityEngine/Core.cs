// Stand-in for the Unity engine core (objects, components, hierarchy, life cycle, frame loop, prefab
// rules): only what the game calls, plus the host's hooks in Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }

    public class Object
    {
        internal bool m_Destroyed;
        string m_Name = string.Empty;

        public virtual string name { get => m_Name; set => m_Name = value; }

        static bool IsNull(Object o) => (object)o == null || o.m_Destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original);
        public static void Destroy(Object obj, float t = 0) => Engine.ScheduleDestroy(obj, t);
        /// <summary>
        /// Does nothing in this stub. In Unity it keeps the object alive across scene loads, while
        /// Engine.Reset here destroys every root object regardless.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        // A prefab-like template or a loaded asset: it lives outside the scene.
        internal bool m_IsAsset;

        public Transform transform { get; private set; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool isAsset)
        {
            this.name = name;
            m_IsAsset = isAsset;
            // Every object gets a RectTransform in this stub, whereas Unity gives a plain
            // Transform to objects that are not UI elements.
            transform = new RectTransform();
            transform.m_GameObject = this;
            m_Components.Add(transform);
            if (!isAsset) Engine.s_Objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && (transform.parent == null ? !m_IsAsset : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            m_ActiveSelf = value;
            // Only Awake runs here. Unlike Unity, activating or deactivating an object never calls
            // OnEnable or OnDisable, and setting Behaviour.enabled calls neither.
            if (value) Engine.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            Engine.FillSerializedFields(c);
            Engine.Attach(c);
            return c;
        }

        /// <summary>
        /// A missing component is added and returned in this stub, unlike Unity, where GetComponent
        /// returns null.
        /// </summary>
        public T GetComponent<T>() where T : Component => TryGetComponent(out T c) ? c : AddComponent<T>();

        public bool TryGetComponent<T>(out T component) where T : Component
        {
            component = (T)m_Components.FirstOrDefault(c => c is T && !c.m_Destroyed);
            return component != null;
        }

        /// <summary>
        /// Matches the name exactly. Unity's Find also accepts a path separated by slashes, which
        /// this stub treats as an ordinary name.
        /// </summary>
        public static GameObject Find(string name) => Engine.s_Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        public void SendMessage(string methodName, object value = null)
        {
            foreach (var c in m_Components.ToArray())
                Engine.Call(c, methodName, value == null ? null : new[] { value });
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        public T GetComponent<T>() where T : Component => m_GameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) where T : Component => m_GameObject.TryGetComponent(out component);
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started;
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition;
        Vector3 m_LocalScale = Vector3.one;
        Quaternion m_LocalRotation = Quaternion.identity;

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 position
        {
            // Parent rotation is left out here: the local offset is only scaled by the parent's
            // lossy scale, whereas Unity also rotates it by the parent's rotation. lossyScale
            // likewise ignores rotation.
            get => m_Parent == null ? m_LocalPosition : m_Parent.position + Vector3.Scale(m_Parent.lossyScale, m_LocalPosition);
            set => m_LocalPosition = m_Parent == null ? value : Divide(value - m_Parent.position, m_Parent.lossyScale);
        }

        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent == null ? value : Inverse(m_Parent.rotation) * value;
        }

        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
        static float Divide(float a, float b) => b == 0 ? 0 : a / b;
        static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(Divide(a.x, b.x), Divide(a.y, b.y), Divide(a.z, b.z));

        public Transform parent { get => m_Parent; set => SetParent(value); }
        public int childCount => m_Children.Count;

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            p?.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                m_LocalScale = p == null ? scale : Divide(scale, p.lossyScale);
            }
            if (p != null && gameObject.activeInHierarchy) Engine.AwakeTree(gameObject);
        }

        /// <summary>Finds a child by name or path; a missing one is made, as the prefab would have held it.</summary>
        public Transform Find(string n)
        {
            // Unity returns null for a name or path that matches no child, instead of creating
            // one.
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                var next = t.m_Children.FirstOrDefault(c => c.name == part);
                if (next == null)
                {
                    next = new GameObject(part).transform;
                    next.SetParent(t, false);
                }
                t = next;
            }
            return t;
        }

        /// <summary>Children up to index are made when missing, as the prefab would have held them.</summary>
        public Transform GetChild(int index)
        {
            while (m_Children.Count <= index) new GameObject(m_Children.Count.ToString()).transform.SetParent(this, false);
            // Unity throws for an index at or beyond childCount rather than creating children.
            return m_Children[index];
        }

        public void DetachChildren()
        {
            foreach (var c in m_Children.ToArray()) c.SetParent(null);
        }

        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform { }

    /// <summary>
    /// The host's side of the engine (not Unity API): frames, world reset, input for one frame and
    /// focus, as the Unity player would drive them.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly List<(Object obj, float time)> s_DelayedDestroy = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Every exception a script threw during a frame (Unity logs them and goes on).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static IEnumerable<GameObject> SceneObjects => s_Objects.Where(o => o.activeInHierarchy);

        public static void Frame(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            // Only Start and Update are driven each frame. The Unity player also calls FixedUpdate
            // and LateUpdate, which never run here.
            foreach (var b in s_Behaviours.ToArray())
            {
                if (!b.m_Destroyed && b.isActiveAndEnabled && !b.m_Started)
                {
                    b.m_Started = true;
                    Call(b, "Start", null);
                }
            }
            foreach (var b in s_Behaviours.ToArray())
            {
                if (!b.m_Destroyed && b.m_Started && b.isActiveAndEnabled) Call(b, "Update", null);
            }
            foreach (var d in s_DelayedDestroy.Where(d => d.time <= Time.time).ToArray())
            {
                s_DelayedDestroy.Remove(d);
                s_PendingDestroy.Add(d.obj);
            }
            var pending = s_PendingDestroy.ToArray();
            s_PendingDestroy.Clear();
            foreach (var o in pending) DestroyNow(o);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            Input.EndFrame();
        }

        public static void Reset()
        {
            foreach (var o in s_Objects.Where(o => o.transform.parent == null).ToArray()) DestroyNow(o);
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_PendingDestroy.Clear();
            s_DelayedDestroy.Clear();
            Errors.Clear();
            Input.EndFrame();
        }

        public static void Tap(Vector3 screenPosition) => Input.SetMouseDown(screenPosition);
        public static void PressKey(KeyCode key) => Input.SetKeyDown(key);

        public static void Focus(bool focus)
        {
            foreach (var b in s_Behaviours.ToArray())
                if (!b.m_Destroyed && b.isActiveAndEnabled) Call(b, "OnApplicationFocus", new object[] { focus });
        }

        internal static void Attach(Component c)
        {
            if (c is MonoBehaviour b)
            {
                s_Behaviours.Add(b);
                if (c.gameObject.activeInHierarchy) Awake(b);
            }
        }

        static void Awake(MonoBehaviour b)
        {
            if (b.m_Awoken) return;
            b.m_Awoken = true;
            Call(b, "Awake", null);
        }

        internal static void AwakeTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var b in go.m_Components.OfType<MonoBehaviour>().ToArray()) Awake(b);
            foreach (Transform child in go.transform) AwakeTree(child.gameObject);
        }

        internal static void Call(Component c, string method, object[] args)
        {
            int n = args?.Length ?? 0;
            var key = (c.GetType(), method, n);
            if (!s_Methods.TryGetValue(key, out var m))
            {
                for (var t = c.GetType(); m == null && t != null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == n);
                s_Methods[key] = m;
            }
            if (m == null) return;
            try
            {
                m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Errors.Add(e.InnerException);
                Debug.LogError(e.InnerException);
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0) s_DelayedDestroy.Add((obj, Time.time + t));
            else s_PendingDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is Component c && !(c is Transform))
            {
                DestroyComponent(c);
                c.gameObject.m_Components.Remove(c);
                return;
            }
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go == null)
            {
                obj.m_Destroyed = true;
                return;
            }
            foreach (Transform child in go.transform) DestroyNow(child.gameObject);
            foreach (var comp in go.m_Components.ToArray()) DestroyComponent(comp);
            go.transform.m_Parent?.m_Children.Remove(go.transform);
            go.transform.m_Parent = null;
            go.m_Destroyed = true;
            s_Objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b && b.m_Awoken && !b.m_Destroyed) Call(b, "OnDestroy", null);
            c.m_Destroyed = true;
        }

        static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

        static IEnumerable<FieldInfo> ScriptFields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static bool IsArt(Type t) => t == typeof(Sprite) || t == typeof(Texture) || t == typeof(AudioClip);

        internal static Object Placeholder(Type t, string name)
        {
            var o = (Object)Activator.CreateInstance(t, true);
            o.name = name;
            return o;
        }

        /// <summary>
        /// Supplies what the prefab would have held: each serialized field of an engine type that is
        /// still null gets a child carrying that component, a blank template or blank art.
        /// </summary>
        internal static void FillSerializedFields(Component c)
        {
            foreach (var f in ScriptFields(c.GetType()).Where(IsSerialized))
            {
                if (f.GetValue(c) != null) continue;
                var t = f.FieldType;
                if (typeof(Component).IsAssignableFrom(t))
                {
                    var child = new GameObject(f.Name);
                    child.transform.SetParent(c.transform, false);
                    f.SetValue(c, child.AddComponent(t));
                }
                else if (t == typeof(GameObject))
                    f.SetValue(c, new GameObject(f.Name, true));
                else if (IsArt(t))
                    f.SetValue(c, Placeholder(t, f.Name));
                else if (t.IsArray && IsArt(t.GetElementType()))
                {
                    var arr = Array.CreateInstance(t.GetElementType(), 16);
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(Placeholder(t.GetElementType(), f.Name + i), i);
                    f.SetValue(c, arr);
                }
            }
        }

        /// <summary>Instantiate: clones the whole tree; references inside it point at the clone's parts.</summary>
        internal static T Clone<T>(T original) where T : Object
        {
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return original;
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(src, map);
            copy.name = src.name + "(Clone)";
            copy.transform.localPosition = src.transform.position;
            copy.transform.localRotation = src.transform.rotation;
            foreach (var pair in map)
            {
                if (!(pair.Key is Component from) || from is Transform) continue;
                var to = (Component)pair.Value;
                foreach (var f in ScriptFields(from.GetType()))
                {
                    // Unity copies serialized fields; an engine part's own state is copied when it is a value or a reference to an object.
                    var ft = f.FieldType;
                    bool engineState = f.DeclaringType.Assembly == typeof(Engine).Assembly
                        && (ft.IsValueType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft) || typeof(Events.UnityEventBase).IsAssignableFrom(ft));
                    if (!engineState && !IsSerialized(f)) continue;
                    f.SetValue(to, CloneValue(f.GetValue(from), map));
                }
                if (from is Behaviour fb) ((Behaviour)to).enabled = fb.enabled;
            }
            foreach (var c in map.Values.OfType<Component>()) Attach(c);
            return (T)map[original];
        }

        static object CloneValue(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            // A cloned event starts with no listeners here, unlike Unity, whose Instantiate copies
            // an event's persistent listeners.
            if (v is Events.UnityEventBase) return Activator.CreateInstance(v.GetType());
            if (v is Object[] arr)
            {
                var copy = (Array)arr.Clone();
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CloneValue(arr[i], map), i);
                return copy;
            }
            return v;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(childCopy.transform);
            }
            return go;
        }
    }
}
