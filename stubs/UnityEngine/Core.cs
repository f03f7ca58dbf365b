// Stands in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour
// (identity, destroyed-is-null, Instantiate, Destroy, lookups, SendMessage, lifecycle messages, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        string _name = "";

        public virtual string name { get { return _name; } set { _name = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        /// <summary>
        /// This stub gives the bare name, whereas Unity's ToString appends the type in parentheses,
        /// as in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name; }

        public static Object Instantiate(Object original) { return Cloner.Clone(original); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object clone = Cloner.Clone(original, t => { t.position = position; t.rotation = rotation; });
            return clone;
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Host.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { Host.DestroyNow(obj); }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _asset;
        bool _activeSelf = true;
        Transform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            _transform._go = this;
            _components.Add(_transform);
            Host.Scene.Add(this);
            foreach (Type t in components)
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// This stub accepts any string as a tag, whereas Unity throws when the tag is not defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// This stub accepts any number, whereas Unity reports an error for a layer outside 0 to
        /// 31.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get { return _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
        }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        internal bool InScene { get { return !_destroyed && !_asset; } }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (InScene && was != activeInHierarchy) Lifecycle.ActiveChanged(this, value);
        }

        public static GameObject Find(string name)
        {
            // This stub compares the whole name only, whereas Unity reads a name containing '/' as
            // a path down the hierarchy.
            return Host.Scene.FirstOrDefault(g => g.InScene && g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            return Host.Scene.FirstOrDefault(g => g.InScene && g.tag == tag && g.activeInHierarchy);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array in this stub, whereas Unity throws.
            return Host.Scene.Where(g => g.InScene && g.tag == tag && g.activeInHierarchy).ToArray();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(_transform is RectTransform)) _transform.ReplaceWith(new RectTransform());
                return _transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (typeof(Component).IsAssignableFrom(req.m_Type0) && !_components.Any(x => req.m_Type0.IsInstanceOfType(x))) AddComponent(req.m_Type0);
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (InScene && activeInHierarchy) Lifecycle.Awaken(c);
            return c;
        }
        internal void Attach(Component c) { c._go = this; _components.Add(c); }
        internal void SetTransform(Transform t) { _components[_components.IndexOf(_transform)] = t; _transform = t; t._go = this; }
        internal void SetActiveSilently(bool value) { _activeSelf = value; }

        public T GetComponent<T>() { return (T)(object)_components.FirstOrDefault(c => c is T); }
        public T[] GetComponents<T>() { return _components.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>()
        {
            foreach (GameObject g in Hierarchy(false))
            {
                T c = g.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Hierarchy(includeInactive).SelectMany(g => g._components.OfType<T>()).ToArray();
        }
        public T[] GetComponentsInParent<T>()
        {
            var list = new List<T>();
            // This stub walks every ancestor whether it is active or not, whereas Unity's
            // GetComponentsInParent without includeInactive leaves out components on inactive
            // objects.
            for (Transform t = _transform; t != null; t = t.parent) list.AddRange(t.gameObject._components.OfType<T>());
            return list.ToArray();
        }

        // Depth first, this object first; inactive branches only when asked.
        internal IEnumerable<GameObject> Hierarchy(bool includeInactive = true)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in _transform._children.ToArray())
                foreach (GameObject g in child.gameObject.Hierarchy(includeInactive)) yield return g;
        }

        public void SendMessage(string methodName) { Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { Messages.Send(this, methodName, null, false, options); }
        public void SendMessage(string methodName, object value) { Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Messages.Send(this, methodName, value, true, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            for (Transform t = _transform; t != null; t = t.parent)
                received |= Messages.Send(t.gameObject, methodName, value, true, SendMessageOptions.DontRequireReceiver);
            if (!received && options == SendMessageOptions.RequireReceiver) Debug.Log("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        internal GameObject _go;

        public GameObject gameObject { get { return _go; } }
        public Transform transform { get { return _go == null ? null : _go.transform; } }
        public override string name { get { return _go.name; } set { _go.name = value; } }

        public T GetComponent<T>() { return _go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return _go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return _go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return _go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _go.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { _go.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && mb._awoken && _go.InScene && _go.activeInHierarchy)
                    Lifecycle.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _started;

        /// <summary>
        /// This stub starts the routine even on an inactive object, whereas Unity refuses there,
        /// logs an error and starts nothing.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Waiting;
        internal float ResumeAt;
        internal int ResumeFrame;
        internal bool Done;
    }
    public sealed class WaitForSeconds
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame { }

    // Unity's message dispatch: the most-derived declaration of a name, private ones included.
    static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> Cache = new Dictionary<(Type, string), MethodInfo[]>();

        internal static MethodInfo[] Find(Type type, string name)
        {
            lock (Cache)
            {
                if (Cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
                found = new MethodInfo[0];
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod).ToArray();
                    if (found.Length > 0) break;
                }
                Cache[(type, name)] = found;
                return found;
            }
        }

        internal static bool Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            if (go != null && go.activeInHierarchy)
            {
                foreach (Component c in go._components.ToArray())
                {
                    if (!(c is MonoBehaviour) || c._destroyed) continue;
                    MethodInfo[] methods = Find(c.GetType(), name);
                    if (methods.Length == 0) continue;
                    received = true;
                    MethodInfo m = methods.FirstOrDefault(x => x.GetParameters().Length == 1 && hasValue && Accepts(x.GetParameters()[0].ParameterType, value))
                                   ?? methods.FirstOrDefault(x => x.GetParameters().Length == 0);
                    if (m == null) { Debug.Log("Failed to call function " + name + " of class " + c.GetType().Name); continue; }
                    Host.Invoke(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
                }
            }
            // This stub writes the missing-receiver notice with Debug.Log, whereas Unity reports
            // it as an error.
            if (!received && options == SendMessageOptions.RequireReceiver) Debug.Log("SendMessage " + name + " has no receiver!");
            return received;
        }

        static bool Accepts(Type p, object value) { return value == null ? !p.IsValueType : p.IsInstanceOfType(value); }
    }

    static class Lifecycle
    {
        internal static void Call(MonoBehaviour mb, string message)
        {
            MethodInfo m = Messages.Find(mb.GetType(), message).FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m != null) Host.Invoke(mb, m, null);
        }

        internal static void Awaken(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb._awoken) return;
            mb._awoken = true;
            Call(mb, "Awake");
            if (mb.enabled && !mb._destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        internal static void ActiveChanged(GameObject root, bool nowActive) { ActiveChanged(root, root, nowActive); }

        static void ActiveChanged(GameObject root, GameObject g, bool nowActive)
        {
            if (g != root && !g.activeSelf) return;
            foreach (Component c in g._components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb._destroyed) continue;
                if (nowActive)
                {
                    if (!mb._awoken) Awaken(mb);
                    else if (mb.enabled) Call(mb, "OnEnable");
                }
                else
                {
                    if (mb._awoken && mb.enabled) Call(mb, "OnDisable");
                    Host.StopCoroutines(mb);
                }
            }
            foreach (Transform child in g.transform._children.ToArray()) ActiveChanged(root, child.gameObject, nowActive);
        }
    }

    // Instantiate: copies the hierarchy, the serialized fields (public ones for game scripts, all state for the
    // stand-in's own components), and points references inside the copied hierarchy at the copies.
    static class Cloner
    {
        internal static Object Clone(Object original, Action<Transform> place = null)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)CopyValue(original, new Dictionary<object, object>(), true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            GameObject root = CreateTree(source, null, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            place?.Invoke(root.transform);
            root.SetActiveSilently(source.activeSelf);
            if (root.activeInHierarchy)
                foreach (GameObject g in root.Hierarchy(false).ToArray())
                    foreach (Component c in g._components.ToArray())
                        if (!c._destroyed && g.activeInHierarchy) Lifecycle.Awaken(c);
            return (Object)map[original];
        }

        static GameObject CreateTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer, isStatic = source.isStatic };
            go.SetActiveSilently(false);
            map[source] = go;
            if (source.transform is RectTransform) go.AddComponent<RectTransform>();
            map[source.transform] = go.transform;
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (Component c in source._components)
            {
                if (c is Transform || c._destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform._children)
                CreateTree(child.gameObject, go.transform, map);
            go.SetActiveSilently(source.activeSelf);
            return go;
        }

        static readonly Assembly StubAssembly = typeof(Object).Assembly;

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Transform) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) yield return f;
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) return f.DeclaringType.Assembly == StubAssembly;
            if (f.DeclaringType.Assembly == StubAssembly) return true;
            // Only a game script's public, non-readonly fields are copied, so a private field
            // marked SerializeField keeps its constructor value on the copy, whereas Unity copies
            // that field too.
            return !f.IsInitOnly && f.IsPublic;
        }

        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            if (from is Transform ft)
            {
                var tt = (Transform)to;
                tt.CopyLocalsFrom(ft);
            }
            if (from is Behaviour fb) ((Behaviour)to).enabled = fb.enabled;
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from) ?? SerializedEmpty(f), map, false));
        }

        // Unity serializes a game script's list or array field as an empty one, never null
        static object SerializedEmpty(FieldInfo f)
        {
            if (f.DeclaringType.Assembly == StubAssembly) return null;
            if (f.FieldType.IsArray) return Array.CreateInstance(f.FieldType.GetElementType(), 0);
            return f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(f.FieldType) : null;
        }

        static object CopyValue(object value, Dictionary<object, object> map, bool top)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value is Delegate) return value;
            if (map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Object && !top) return value;
            Type type = value.GetType();
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, false), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (object item in list) copy.Add(CopyValue(item, map, false));
                return copy;
            }
            if (type.IsValueType || type.Assembly != StubAssembly && !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            object clone = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            map[value] = clone;
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(clone, CopyValue(f.GetValue(value), map, false));
            return clone;
        }
    }
}
