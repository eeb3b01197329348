// Stand-in for the UnityEngine engine API (host not rebuilt): the engine's insides — object registry,
// lifecycle messages by reflection (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy,
// OnApplicationPause/Focus/Quit), coroutine scheduler, deferred Destroy, Instantiate as a deep copy, and
// blank placeholders (components and [SerializeField] fields made on first request). Driven by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, which also sends FixedUpdate on each physics step and OnGUI for drawing, this
    /// stub has no such messages and never calls those methods.
    /// </summary>
    internal enum Msg { Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause, OnApplicationFocus, OnApplicationQuit }

    internal static class Engine
    {
        /// <summary>
        /// Each frame moves the clock by this fixed step, so Now is simply Frame times one
        /// thirtieth of a second. Unity's time follows the real time that has passed.
        /// </summary>
        internal const double StepSeconds = 1.0 / 30.0;
        internal static int Frame;
        internal static double Now;
        internal static bool InFrame, InEof;
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly List<Component> s_pendingStart = new List<Component>();
        static readonly List<Object> s_pendingDestroy = new List<Object>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<(AsyncOperation op, int frame, Action done)> s_ops = new List<(AsyncOperation, int, Action)>();
        // Marks work handed to the thread pool during a frame; s_busy counts pool threads running such work.
        static readonly AsyncLocal<object> s_frameWork = new AsyncLocal<object>(args => { if (args.ThreadContextChanged) Interlocked.Add(ref s_busy, args.CurrentValue != null ? 1 : -1); });
        static int s_busy;
        static string s_dataDir;

        /// <summary>The data folder: BELRITRA_DATA_DIR, else ~/.belritra; created on first use.</summary>
        internal static string DataDir
        {
            get
            {
                if (s_dataDir == null)
                {
                    var d = Environment.GetEnvironmentVariable("BELRITRA_DATA_DIR");
                    if (string.IsNullOrEmpty(d)) d = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".belritra");
                    Directory.CreateDirectory(d);
                    s_dataDir = d;
                }
                return s_dataDir;
            }
        }

        #region Registry and lifecycle
        internal static void Register(GameObject go)
        {
            go._scene = SceneManager.ActiveData;
            Objects.Add(go);
        }

        internal static void SetAssetTree(GameObject go, bool asset)
        {
            if (go._asset == asset) return;
            go._asset = asset;
            if (asset) Objects.Remove(go); else Objects.Add(go);
            foreach (var c in go._transform._children) SetAssetTree(c._go, asset);
        }

        internal static Component CreateComponent(GameObject go, Type t)
        {
            if (t == null) throw new ArgumentNullException("componentType");
            if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.ContainsGenericParameters)
            {
                Debug.LogError("AddComponent: cannot add a component of type " + t.FullName);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(t))
            {
                if (t == typeof(RectTransform)) ToRect(go);
                return go._transform;
            }
            if (typeof(IRectComponent).IsAssignableFrom(t)) ToRect(go);
            Component c;
            try { c = (Component)Activator.CreateInstance(t, true); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            c._go = go;
            go._components.Add(c);
            return c;
        }

        /// <summary>Replaces a plain Transform by a RectTransform, keeping place, values and children.</summary>
        static void ToRect(GameObject go)
        {
            var old = go._transform;
            if (old is RectTransform) return;
            var rt = new RectTransform { _go = go, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
            if (old._parent != null) { old._parent._children[old.GetSiblingIndex()] = rt; rt._parent = old._parent; }
            foreach (var c in old._children) { c._parent = rt; rt._children.Add(c); }
            old._children.Clear(); old._parent = null; old._destroyed = true;
            go._components[go._components.IndexOf(old)] = rt;
            go._transform = rt;
        }

        /// <summary>Brings a component's lifecycle in line with its object's state: Awake, OnEnable, OnDisable.</summary>
        internal static void Refresh(Component c)
        {
            var go = c._go;
            if (go == null || go._asset || c._destroyed || go._destroyed) return;
            bool active = go.activeInHierarchy;
            if (active)
            {
                c._activeSeen = true;
                if (!c._awoken)
                {
                    c._awoken = true;
                    Send(c, Msg.Awake);
                    if (c._destroyed) return;
                    active = go.activeInHierarchy;
                }
            }
            else if (c._activeSeen)
            {
                // Deactivating an object stops the coroutines of its behaviours.
                c._activeSeen = false;
                if (c is MonoBehaviour m) StopAll(m);
            }
            bool want = active && c._awoken && c.EnabledFlag;
            if (want && !c._enabledSent)
            {
                c._enabledSent = true;
                if (!c._started && !c._startQueued && c is MonoBehaviour) { c._startQueued = true; s_pendingStart.Add(c); }
                Send(c, Msg.OnEnable);
            }
            else if (!want && c._enabledSent)
            {
                c._enabledSent = false;
                Send(c, Msg.OnDisable);
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            if (go._asset || go._destroyed) return;
            foreach (var c in go._components.ToArray()) Refresh(c);
            foreach (var t in go._transform._children.ToArray()) RefreshTree(t._go);
        }

        static readonly Dictionary<(Type, Msg), MethodInfo> s_methods = new Dictionary<(Type, Msg), MethodInfo>();
        static readonly Type[] s_bool = { typeof(bool) };

        static MethodInfo Method(Type t, Msg m)
        {
            if (s_methods.TryGetValue((t, m), out var mi)) return mi;
            var ps = m == Msg.OnApplicationPause || m == Msg.OnApplicationFocus ? s_bool : Type.EmptyTypes;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var x = t; x != null && x != typeof(MonoBehaviour); x = x.BaseType)
                if ((mi = x.GetMethod(m.ToString(), flags, null, ps, null)) != null) break;
            return s_methods[(t, m)] = mi;
        }

        /// <summary>Calls a lifecycle method if the behaviour has one; exceptions are logged, not thrown.</summary>
        internal static void Send(Component c, Msg m, object arg = null)
        {
            if (!(c is MonoBehaviour mb)) return;
            var mi = Method(c.GetType(), m);
            if (mi == null) return;
            try
            {
                var r = mi.Invoke(c, arg == null ? null : new[] { arg });
                if (m == Msg.Start && r is IEnumerator e) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void Broadcast(Msg m)
        {
            foreach (var go in Objects.ToArray())
            {
                if (go._destroyed || !go.activeInHierarchy) continue;
                var list = go._components;
                for (int i = 0; i < list.Count; i++)
                {
                    var c = list[i];
                    if (c._started && !c._destroyed && c.EnabledFlag && go.activeInHierarchy) Send(c, m);
                }
            }
        }

        /// <summary>An application message to every awake behaviour on an active object.</summary>
        internal static void SendAll(Msg m, object arg)
        {
            foreach (var go in Objects.ToArray())
            {
                if (go._destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go._components.ToArray())
                    if (c._awoken && !c._destroyed) Send(c, m, arg);
            }
        }

        static void RunStarts()
        {
            for (int guard = 0; s_pendingStart.Count > 0 && guard < 1000; guard++)
            {
                var batch = s_pendingStart.ToArray();
                s_pendingStart.Clear();
                foreach (var c in batch)
                {
                    c._startQueued = false;
                    if (c._destroyed || c._started || !((Behaviour)c).isActiveAndEnabled) continue;
                    c._started = true;
                    Send(c, Msg.Start);
                }
            }
        }
        #endregion

        #region Placeholders
        const int MaxFillDepth = 4;

        internal static GameObject Placeholder(string name, bool asset) { return new GameObject(name, asset, true, true); }

        internal static GameObject BlankChild(GameObject parent, string name)
        {
            var g = Placeholder(name, parent._asset);
            g._transform.AttachRaw(parent._transform);
            return g;
        }

        static GameObject ChildFor(GameObject parent, string name)
        {
            foreach (var t in parent._transform._children) if (t._go.name == name) return t._go;
            return BlankChild(parent, name);
        }

        /// <summary>
        /// A missing concrete component asked for on a placeholder: added blank, fields filled, then woken.
        /// A blank one made earlier for a base type of it (e.g. a bare view) is replaced by the new one, which
        /// takes its place and the values of its fields.
        /// </summary>
        internal static Component AutoAdd(GameObject go, Type t, int depth)
        {
            if (t.IsInterface && (t = SoleImplementer(t)) == null) return null;
            if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.ContainsGenericParameters
                || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
            var c = go.FindOwn(t);
            if (c != null) return c;
            t = SceneType(go, t);
            Component old = null;
            foreach (var x in go._components) if (x._autoMade && !x._destroyed && t.IsSubclassOf(x.GetType())) { old = x; break; }
            c = CreateComponent(go, t);
            if (c == null || c is Transform) return c;
            c._autoMade = true;
            if (old != null)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (var x = old.GetType(); x != typeof(Component) && x != null; x = x.BaseType)
                    foreach (var f in x.GetFields(flags)) f.SetValue(c, f.GetValue(old));
                go._components.Remove(c);
                go._components[go._components.IndexOf(old)] = c;
                old._destroyed = true;
                if (old is MonoBehaviour m) StopAll(m);
            }
            Fill(c, go, depth, true);
            Refresh(c);
            return c;
        }

        static readonly Dictionary<Type, Type> s_implementers = new Dictionary<Type, Type>();

        /// <summary>A scene holds the behaviour behind an interface it is asked for when the game has exactly one.</summary>
        static Type SoleImplementer(Type iface)
        {
            if (s_implementers.TryGetValue(iface, out var r)) return r;
            var found = GameTypes().Where(x => !x.IsAbstract && typeof(Component).IsAssignableFrom(x) && iface.IsAssignableFrom(x)).Take(2).ToArray();
            return s_implementers[iface] = found.Length == 1 ? found[0] : null;
        }

        static IEnumerable<Type> GameTypes()
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a == typeof(Engine).Assembly) continue;
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var x in types) if (x != null) yield return x;
            }
        }

        static readonly Dictionary<(Type, string), Type> s_sceneTypes = new Dictionary<(Type, string), Type>();

        /// <summary>
        /// A scene's placeholder root holds the scene's own behaviour from the load, also once merged into a scene of
        /// another name: asked for a base type, it gives the concrete subclass named after the scene it was loaded as
        /// (scene "X" gives the shortest "X..." type), else the type.
        /// </summary>
        static Type SceneType(GameObject go, Type t)
        {
            if (t.IsSealed || go._transform._parent != null || !go._sceneRoot) return t;
            if (s_sceneTypes.TryGetValue((t, go.name), out var r)) return r;
            r = t;
            foreach (var x in GameTypes())
                if (!x.IsAbstract && x.IsSubclassOf(t) && x.Name.StartsWith(go.name, StringComparison.Ordinal) && (r == t || x.Name.Length < r.Name.Length)) r = x;
            return s_sceneTypes[(t, go.name)] = r;
        }

        /// <summary>
        /// Gives the null serialized fields declared by game code the values the engine's serializer gives
        /// them (empty strings, arrays and lists, new serializable class instances); with objects, also blank
        /// placeholder objects, as a loaded scene would.
        /// </summary>
        internal static void Fill(object target, GameObject go, int depth, bool objects)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.DeclaringType.Assembly == typeof(Engine).Assembly || f.GetValue(target) != null) continue;
                var ft = f.FieldType;
                object v = null;
                if (ft == typeof(string)) v = string.Empty;
                else if (ft.IsArray) v = objects && depth < MaxFillDepth && (IsGameBehaviour(ft.GetElementType()) || ft.GetElementType() == typeof(Sprite)) ? BlankRow(ft.GetElementType(), go, f.Name, depth) : Array.CreateInstance(ft.GetElementType(), 0);
                else if (IsList(ft)) v = Activator.CreateInstance(ft);
                else if (depth >= MaxFillDepth) continue;
                else if (typeof(Object).IsAssignableFrom(ft)) { if (objects) v = BlankFor(ft, go, f.Name, depth); }
                else if (!ft.IsValueType && IsSerializable(ft)) { v = NewInstance(ft); if (v != null) Fill(v, go, depth + 1, objects); }
                if (v != null) f.SetValue(target, v);
            }
        }

        /// <summary>A scene's row of slots of a game behaviour (e.g. a store's product slots) or of pictures: six blank ones.</summary>
        const int BlankRowLength = 6;

        static bool IsGameBehaviour(Type t) { return typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && t.Assembly != typeof(Engine).Assembly; }

        static Array BlankRow(Type t, GameObject owner, string name, int depth)
        {
            var a = Array.CreateInstance(t, BlankRowLength);
            for (int i = 0; i < BlankRowLength; i++) a.SetValue(BlankFor(t, owner, name + i, depth), i);
            return a;
        }

        static object BlankFor(Type ft, GameObject owner, string name, int depth)
        {
            // A scene keeps each part of a view in a container (panel) of its own that the game may hide
            // or move: a blank part is made inside a blank container named like it.
            if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract) owner = ChildFor(owner, name);
            if (ft == typeof(GameObject)) return ChildFor(owner, name);
            if (typeof(Component).IsAssignableFrom(ft))
            {
                if (ft.IsAbstract) return null;
                var child = ChildFor(owner, name);
                if (ft == typeof(RectTransform)) ToRect(child);
                return typeof(Transform).IsAssignableFrom(ft) ? child._transform : AutoAdd(child, ft, depth + 1);
            }
            return ft.IsAbstract || ft == typeof(Object) ? null : BlankAsset(ft, name);
        }

        internal static Object BlankAsset(Type t, string name)
        {
            try
            {
                var o = (Object)Activator.CreateInstance(t, true);
                o.name = name;
                return o;
            }
            catch (Exception) { return null; }
        }

        /// <summary>A blank asset of the type asked for: a prefab placeholder, its component, or a blank asset.</summary>
        internal static Object PlaceholderAsset(Type t, string name)
        {
            if (t == typeof(GameObject) || t == typeof(Object)) return Placeholder(name, true);
            if (typeof(Component).IsAssignableFrom(t)) return AutoAdd(Placeholder(name, true), t, 0);
            if (t == typeof(TextAsset) || t.IsAbstract || !typeof(Object).IsAssignableFrom(t)) return null;
            return BlankAsset(t, name);
        }
        #endregion

        #region Serialized fields, Instantiate
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] SerializedFields(Type t)
        {
            if (s_fields.TryGetValue(t, out var r)) return r;
            var list = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var x = t; x != null && x != typeof(Object) && x != typeof(object); x = x.BaseType)
                foreach (var f in x.GetFields(flags))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
                        list.Add(f);
            return s_fields[t] = list.ToArray();
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (IsList(t)) return IsSerializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericType || (t.Namespace ?? "").StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (Exception) { try { return RuntimeHelpers.GetUninitializedObject(t); } catch (Exception) { return null; } }
        }

        internal static T Instantiate<T>(T original) where T : Object
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return (T)(Object)CloneTree(go, null);
            if (original is Component c)
            {
                var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                CloneTree(c._go, map);
                return (T)map[c];
            }
            var a = original.CloneAsset();
            a.name = original.name + "(Clone)";
            return (T)a;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            map = map ?? new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CloneStructure(src, null, map);
            foreach (var kv in new List<KeyValuePair<Object, Object>>(map))
                if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map, 0);
            root.name = src.name + "(Clone)";
            RefreshTree(root);
            return root;
        }

        static GameObject CloneStructure(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false, src._placeholder, src._transform is RectTransform);
            go._activeSelf = src._activeSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            map[src] = go;
            map[src._transform] = go._transform;
            if (parent != null) go._transform.AttachRaw(parent);
            foreach (var c in src._components.ToArray())
                if (!c._destroyed && !(c is Transform))
                {
                    var nc = CreateComponent(go, c.GetType());
                    if (nc != null) { map[c] = nc; nc._autoMade = c._autoMade; }
                }
            foreach (var ch in src._transform._children.ToArray()) CloneStructure(ch._go, go._transform, map);
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        /// <summary>A field value for a copy: objects in the copied tree map to their copies; containers and
        /// serializable classes are copied; everything else is kept.</summary>
        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var r) ? r : o;
                case string _: return v;
                case Array a:
                {
                    var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                    return n;
                }
                case IList l when IsList(v.GetType()):
                {
                    var n = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) n.Add(CopyValue(e, map, depth + 1));
                    return n;
                }
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || depth > 8 || t.Assembly == typeof(Engine).Assembly && t.IsValueType) return v;
            if (t.IsValueType) { CopyFields(v, v, map, depth + 1); return v; } // v is a fresh box
            var copy = NewInstance(t);
            if (copy == null) return v;
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
        #endregion

        #region Destroy
        internal static void Destroy(Object o)
        {
            if (!Object.Alive(o)) return;
            if (o is Transform) { Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead."); return; }
            if (!s_pendingDestroy.Contains(o)) s_pendingDestroy.Add(o);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?._go;
            if (!Object.Alive(go)) return;
            if (go._transform._parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            // The stub keeps an object across loads by clearing its scene. Unity instead moves the
            // object into a separate DontDestroyOnLoad scene.
            go._scene = null;
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; s_pendingDestroy.Count > 0 && guard < 1000; guard++)
            {
                var batch = s_pendingDestroy.ToArray();
                s_pendingDestroy.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
        }

        /// <summary>An unloaded asset: a prefab's tree is destroyed, any other asset only marked destroyed.</summary>
        internal static void ReleaseAsset(Object o) { if (o is GameObject g) DestroyNow(g); else o._destroyed = true; }

        internal static void DestroyNow(Object o)
        {
            if (o._destroyed) return;
            if (o is GameObject go)
            {
                go._transform.AttachRaw(null);
                DestroyTree(go);
            }
            else if (o is Component c) DestroyComponent(c, true);
            else o._destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go._components.ToArray()) if (!(c is Transform)) DestroyComponent(c, false);
            foreach (var ch in go._transform._children.ToArray()) DestroyTree(ch._go);
            go._transform._destroyed = true;
            go._destroyed = true;
            if (!go._asset) Objects.Remove(go);
        }

        static void DestroyComponent(Component c, bool remove)
        {
            if (c._destroyed) return;
            if (c._enabledSent) { c._enabledSent = false; Send(c, Msg.OnDisable); }
            if (c is MonoBehaviour m) StopAll(m);
            if (c._awoken) Send(c, Msg.OnDestroy);
            c._destroyed = true;
            if (remove) c._go._components.Remove(c);
        }
        #endregion

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            var co = new Coroutine { Owner = owner };
            co.Stack.Add(routine);
            s_coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co) { if (co != null) Finish(co); }

        internal static void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (var co in s_coroutines)
            {
                if (co.Done) continue;
                int i = co.Stack.IndexOf(routine);
                if (i == 0) Finish(co);
                else if (i > 0)
                {
                    // A nested routine stops alone; the one that waited on it goes on next frame.
                    co.Stack.RemoveRange(i, co.Stack.Count - i);
                    NextFrame(co);
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in s_coroutines) if (co.Owner == owner) Finish(co);
        }

        static void Finish(Coroutine co) { co.Done = true; co.Stack.Clear(); }

        static void NextFrame(Coroutine co) { co.Ready = null; co.EndOfFrame = false; co.ResumeFrame = Frame + 1; }

        /// <summary>Runs a coroutine until it yields something to wait for, or ends.</summary>
        static void Step(Coroutine co)
        {
            while (!co.Done)
            {
                if (co.Stack.Count == 0) { Finish(co); return; }
                var top = co.Stack[co.Stack.Count - 1];
                bool moved;
                object cur = null;
                try { moved = top.MoveNext(); if (moved) cur = top.Current; }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.Done) return;
                if (co.Stack.Count == 0 || co.Stack[co.Stack.Count - 1] != top) { NextFrame(co); return; }
                if (!moved) { co.Stack.RemoveAt(co.Stack.Count - 1); continue; }
                if (!Wait(co, cur)) return;
            }
        }

        /// <summary>Sets what a coroutine waits for; true when a nested routine was pushed to run at once.</summary>
        static bool Wait(Coroutine co, object cur)
        {
            NextFrame(co);
            switch (cur)
            {
                case WaitForSeconds w: { double until = Now + w.Seconds; co.Ready = () => Now >= until - 1e-6; return false; }
                case WaitForEndOfFrame _: co.EndOfFrame = true; co.ResumeFrame = InFrame && !InEof ? Frame : Frame + 1; return false;
                case CustomYieldInstruction cy: co.Ready = () => !cy.keepWaiting; return false;
                case Coroutine c: co.Ready = () => c.Done; return false;
                case AsyncOperation op: co.Ready = () => op.isDone; return false;
                case IEnumerator e: co.Stack.Add(e); return true;
                // In this stub WaitForFixedUpdate resumes on the next frame. In Unity it resumes
                // after the next physics step.
                default: return false; // null, WaitForFixedUpdate, anything else: next frame
            }
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var co in s_coroutines.ToArray())
            {
                if (co.Done || co.EndOfFrame != endOfFrame || co.ResumeFrame > Frame) continue;
                if (co.Owner != null && co.Owner._destroyed) { Finish(co); continue; }
                bool ready;
                try { ready = co.Ready == null || co.Ready(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); continue; }
                if (ready) Step(co);
            }
            s_coroutines.RemoveAll(c => c.Done);
        }
        #endregion

        #region Frames
        /// <summary>
        /// Every operation completes on the frame after it was added. In Unity an operation
        /// completes only when its load or request finishes, which can take many frames.
        /// </summary>
        internal static void AddOp(AsyncOperation op, Action done) { s_ops.Add((op, Frame + 1, done)); }

        static void ProcessOps()
        {
            foreach (var item in s_ops.ToArray())
            {
                if (item.frame > Frame) continue;
                s_ops.Remove(item);
                try { item.done?.Invoke(); }
                catch (Exception e) { Debug.LogException(e); }
                item.op._done = true;
            }
        }

        internal static void RunFrame()
        {
            if (InFrame) throw new InvalidOperationException("EngineLoop.RunFrame called from inside a frame");
            InFrame = true;
            s_frameWork.Value = s_frameWork;
            try
            {
                // On a phone, background work ends within a frame or two: wait for it as for requests in flight.
                SpinWait.SpinUntil(() => Volatile.Read(ref s_busy) <= 0 && ThreadPool.PendingWorkItemCount == 0, 1000);
                WWW.WaitPending(1000);
                Frame++;
                Now = Frame * StepSeconds;
                ProcessOps();
                // At launch the app comes to the foreground: awake behaviours get OnApplicationPause(false).
                if (Frame == 1) SendAll(Msg.OnApplicationPause, false);
                RunStarts();
                Broadcast(Msg.Update);
                ResumeCoroutines(false);
                Broadcast(Msg.LateUpdate);
                InEof = true;
                ResumeCoroutines(true);
                InEof = false;
                ProcessDestroys();
            }
            finally { InFrame = false; InEof = false; s_frameWork.Value = null; }
        }

        internal static void DestroyAll()
        {
            foreach (var go in Objects.ToArray()) if (!go._destroyed && go._transform._parent == null) DestroyNow(go);
            ProcessDestroys();
        }

        internal static void ResetAll()
        {
            foreach (var go in Objects)
            {
                go._destroyed = true;
                foreach (var c in go._components) c._destroyed = true;
            }
            Objects.Clear(); s_pendingStart.Clear(); s_pendingDestroy.Clear(); s_coroutines.Clear(); s_ops.Clear();
            Frame = 0; Now = 0; InFrame = InEof = false;
            s_dataDir = null;
        }
        #endregion
    }
}
