// Stand-in for the UnityEngine.SceneManagement engine API (host not rebuilt): scenes. No scenes are shipped:
// loading a scene makes one that holds a blank placeholder root object named as the scene (asked for a base
// behaviour type, it holds the subclass named after the scene, as a scene holds its own view). A default
// scene "Main" is the active one at start; objects made while a scene is active belong to it.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        public int Handle, BuildIndex;
        public string Name, Path;
        public bool Loaded, Unloading;
    }

    public struct Scene
    {
        readonly int _handle;
        internal Scene(int handle) { _handle = handle; }
        internal SceneData Data { get { return SceneManager.Find(_handle); } }

        public string name { get { return Data?.Name; } }
        public string path { get { return Data?.Path; } }
        public int buildIndex { get { return Data?.BuildIndex ?? -1; } }
        public bool isLoaded { get { return Data?.Loaded == true; } }
        public bool IsValid() { return Data != null; }

        public GameObject[] GetRootGameObjects()
        {
            var d = Data;
            if (d == null) throw new ArgumentException("The scene is invalid.");
            var list = new List<GameObject>();
            foreach (var go in Engine.Objects)
                if (go._transform._parent == null && go._scene == d && !go._destroyed) list.Add(go);
            return list.ToArray();
        }

        public static bool operator ==(Scene lhs, Scene rhs) { return lhs._handle == rhs._handle; }
        public static bool operator !=(Scene lhs, Scene rhs) { return lhs._handle != rhs._handle; }
        public override bool Equals(object o) { return o is Scene s && s._handle == _handle; }
        public override int GetHashCode() { return _handle; }
        public override string ToString() { return name ?? "(invalid scene)"; }
    }

    public sealed class SceneManager
    {
        static readonly List<SceneData> s_loaded = new List<SceneData>();
        static readonly Dictionary<int, SceneData> s_all = new Dictionary<int, SceneData>();
        static readonly Dictionary<string, int> s_buildIndex = new Dictionary<string, int>();
        static SceneData s_active;
        static int s_nextHandle;

        internal static SceneData Find(int handle) { return handle != 0 && s_all.TryGetValue(handle, out var d) ? d : null; }

        /// <summary>The active scene, making the default one first if needed.</summary>
        internal static SceneData ActiveData
        {
            get
            {
                if (s_active == null) s_active = s_loaded.Count > 0 ? s_loaded[0] : Make("Main", true);
                return s_active;
            }
        }

        static SceneData Make(string name, bool asBuilt)
        {
            int index = -1;
            if (asBuilt && !s_buildIndex.TryGetValue(name, out index)) s_buildIndex[name] = index = s_buildIndex.Count;
            // A loaded scene's path and build index are made up here, with the index following the
            // order of first load; Unity takes both from the build settings.
            var d = new SceneData { Handle = ++s_nextHandle, Name = name, Path = asBuilt ? "Assets/Scenes/" + name + ".unity" : string.Empty, BuildIndex = index, Loaded = true };
            s_all[d.Handle] = d;
            s_loaded.Add(d);
            return d;
        }

        static void Drop(SceneData d)
        {
            d.Loaded = false;
            s_loaded.Remove(d);
            s_all.Remove(d.Handle);
            if (s_active == d) s_active = s_loaded.Count > 0 ? s_loaded[0] : null;
        }

        public static int sceneCount { get { var _ = ActiveData; return s_loaded.Count; } }
        public static Scene GetActiveScene() { return new Scene(ActiveData.Handle); }
        public static Scene GetSceneAt(int index)
        {
            var _ = ActiveData;
            if (index < 0 || index >= s_loaded.Count) throw new ArgumentException("Invalid scene index " + index);
            return new Scene(s_loaded[index].Handle);
        }
        public static Scene GetSceneByName(string name)
        {
            foreach (var d in s_loaded) if (d.Name == name || d.Path == name) return new Scene(d.Handle);
            return default(Scene);
        }

        public static bool SetActiveScene(Scene scene)
        {
            var d = scene.Data;
            if (d == null || !d.Loaded) return false;
            s_active = d;
            return true;
        }

        public static Scene CreateScene(string sceneName)
        {
            var _ = ActiveData;
            return new Scene(Make(sceneName, false).Handle);
        }

        /// <summary>Completes next frame with a new scene holding a placeholder root named as the scene.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            // Any scene name loads here, even one that was never built; Unity logs an error and
            // returns null for a scene missing from the build settings.
            Engine.AddOp(op, () =>
            {
                if (mode == LoadSceneMode.Single)
                    foreach (var old in s_loaded.ToArray()) { DestroyRoots(old); Drop(old); }
                var d = Make(sceneName, true);
                if (mode == LoadSceneMode.Single || s_active == null) s_active = d;
                var root = Engine.Placeholder(sceneName, false);
                root._scene = d;
                root._sceneRoot = true;
            });
            return op;
        }

        /// <summary>Null when the scene is not loaded or is the last one loaded; the scene goes next frame.</summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var d = scene.Data;
            int left = 0;
            foreach (var o in s_loaded) if (!o.Unloading) left++;
            if (d == null || !d.Loaded || d.Unloading || left <= 1) return null;
            d.Unloading = true;
            DestroyRoots(d);
            if (s_active == d) foreach (var o in s_loaded) if (o != d) { s_active = o; break; }
            var op = new AsyncOperation();
            Engine.AddOp(op, () => Drop(d));
            return op;
        }

        public static void MergeScenes(Scene sourceScene, Scene destinationScene)
        {
            SceneData s = sourceScene.Data, t = destinationScene.Data;
            if (s == null || t == null || s == t) throw new ArgumentException("MergeScenes needs two different valid scenes.");
            foreach (var go in sourceScene.GetRootGameObjects()) go._scene = t;
            Drop(s);
        }

        static void DestroyRoots(SceneData d)
        {
            foreach (var go in new Scene(d.Handle).GetRootGameObjects()) Object.Destroy(go);
        }

        internal static void ResetState()
        {
            s_loaded.Clear(); s_all.Clear(); s_buildIndex.Clear();
            s_active = null;
        }
    }
}
