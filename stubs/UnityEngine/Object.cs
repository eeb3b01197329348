// Stand-in for the UnityEngine engine API (host not rebuilt): Object (identity, "destroyed equals null"),
// GameObject, Component, Behaviour, MonoBehaviour. Lifecycle and frames live in Engine.cs / EngineLoop.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        internal int _id = System.Threading.Interlocked.Increment(ref s_nextId);
        internal bool _destroyed;
        string _name;

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() { return _name ?? string.Empty; }
        internal virtual void SetName(string value) { _name = value; }

        internal static bool Alive(Object o) { return (object)o != null && !o._destroyed; }
        public static implicit operator bool(Object exists) { return Alive(exists); }
        public static bool operator ==(Object x, Object y)
        {
            bool xn = !Alive(x), yn = !Alive(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !Alive(this); }
        public override int GetHashCode() { return _id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return Engine.Instantiate(original); }
        public static void Destroy(Object obj) { Engine.Destroy(obj); }
        public static void DontDestroyOnLoad(Object target) { Engine.DontDestroyOnLoad(target); }

        /// <summary>Copy of a non-GameObject asset (material, sprite...) for Instantiate.</summary>
        internal Object CloneAsset()
        {
            var o = (Object)MemberwiseClone();
            o._id = System.Threading.Interlocked.Increment(ref s_nextId);
            return o;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true, _placeholder, _asset, _sceneRoot; // _sceneRoot: a loaded scene's placeholder root
        internal SceneData _scene; // meaningful on roots: the scene holding the tree (null: DontDestroyOnLoad)
        string _tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components) : this(name, false, false, false)
        {
            if (components != null)
                foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool asset, bool placeholder, bool rect)
        {
            this.name = name;
            _asset = asset;
            _placeholder = placeholder;
            _transform = rect ? new RectTransform() : new Transform();
            _transform._go = this;
            _components.Add(_transform);
            if (!asset) Engine.Register(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return _transform; } }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get { return !_destroyed && _activeSelf && (_transform._parent == null || _transform._parent._go.activeInHierarchy); }
        }
        /// <summary>
        /// Any int is stored as the layer here, unlike Unity, which only accepts layers 0 to 31 and
        /// logs an error for others.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is kept as the tag here, unlike Unity, which throws for a tag that is not
        /// defined in the project.
        /// </summary>
        public string tag { get { return _tag; } set { _tag = value; } }
        internal GameObject Root { get { var t = _transform; while (t._parent != null) t = t._parent; return t._go; } }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            Engine.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            var c = Engine.CreateComponent(this, componentType);
            if (c != null && !(c is Transform))
            {
                Engine.Fill(c, this, 0, false);
                Engine.Refresh(c);
            }
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        internal Component GetComponent(Type type)
        {
            var c = FindOwn(type);
            // On a placeholder object a missing component is created and returned, where Unity's
            // GetComponent gives null when none is attached.
            if (c == null && _placeholder) c = Engine.AutoAdd(this, type, 0);
            return c;
        }
        internal Component FindOwn(Type type)
        {
            foreach (var c in _components)
                if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var c = FindInChildren(typeof(T), includeInactive);
            // The same holds for the child search on a placeholder, as long as the object is
            // active or inactive ones are included; Unity returns null instead.
            if (c == null && _placeholder && (includeInactive || activeInHierarchy)) c = Engine.AutoAdd(this, typeof(T), 0);
            return (T)(object)c;
        }
        Component FindInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            var c = FindOwn(type);
            if (c != null) return c;
            foreach (var child in _transform._children)
                if ((c = child._go.FindInChildren(type, includeInactive)) != null) return c;
            return null;
        }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var go = this; go != null; go = go._transform._parent?._go)
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                var c = go.FindOwn(typeof(T));
                if (c != null) return (T)(object)c;
            }
            // On a placeholder, a missing concrete component is made on the topmost placeholder ancestor.
            if (_placeholder)
            {
                var g = this;
                while (g._transform._parent != null && g._transform._parent._go._placeholder) g = g._transform._parent._go;
                return (T)(object)Engine.AutoAdd(g, typeof(T), 0);
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }
        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in _components)
                if (!c._destroyed && c is T t) list.Add(t);
            foreach (var child in _transform._children) child._go.CollectInChildren(list, includeInactive);
        }
    }

    public class Component : Object
    {
        internal GameObject _go;
        internal bool _awoken, _enabledSent, _started, _startQueued, _activeSeen, _autoMade;

        internal override string GetName() { return _go != null ? _go.name : base.GetName(); }
        internal override void SetName(string value) { if (_go != null) _go.name = value; else base.SetName(value); }
        internal virtual bool EnabledFlag { get { return true; } }

        public GameObject gameObject { get { return _go; } }
        public Transform transform { get { return _go != null ? _go._transform : null; } }
        public string tag { get { return _go.tag; } set { _go.tag = value; } }
        public T GetComponent<T>() { return _go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return _go.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return _go.GetComponentInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return _go.GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive) { return _go.GetComponentInParent<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return _go.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _go.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal override bool EnabledFlag { get { return m_Enabled; } }
        public bool enabled
        {
            get { return m_Enabled; }
            set { if (m_Enabled == value) return; m_Enabled = value; if (_go != null) Engine.Refresh(this); }
        }
        public bool isActiveAndEnabled { get { return !_destroyed && m_Enabled && _go != null && _go.activeInHierarchy && _awoken; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutine(routine); }
        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutine(routine); }
        public void StopAllCoroutines() { Engine.StopAll(this); }
    }

    /// <summary>Engine UI components that need a RectTransform on their object.</summary>
    internal interface IRectComponent { }
}
