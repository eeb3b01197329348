// Stand-in for the UnityEngine engine API (host not rebuilt): Resources (text assets from the Resources/
// folder beside the running program, blank placeholders for everything else; a prefab's placeholder holds a blank
// child for each name of a JSON object at its path, as a bundle names its assets), asset types (TextAsset,
// Sprite, Texture, Texture2D, Material, AudioClip) and AssetBundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_cache = new Dictionary<(string, Type), Object>();
        static readonly string[] s_extensions = { ".json", ".txt", ".bytes", ".xml", ".csv", "" };

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static ResourceRequest LoadAsync(string path)
        {
            var r = new ResourceRequest { _asset = Load(path, typeof(Object)) };
            Engine.AddOp(r, null);
            return r;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            Engine.AddOp(op, null);
            return op;
        }

        internal static Object Load(string path, Type t)
        {
            path = (path ?? string.Empty).Replace('\\', '/').Trim('/');
            if (s_cache.TryGetValue((path, t), out var o) && Object.Alive(o)) return o;
            var file = FindFile(path);
            if (file != null && t.IsAssignableFrom(typeof(TextAsset)))
                o = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            else
            {
                o = Engine.PlaceholderAsset(t, Path.GetFileName(path));
                // A prefab described in Resources/ by a JSON object (a bundle's format) holds a blank child per name.
                if (file != null && o is GameObject g) foreach (var n in AssetBundle.FromBytes(File.ReadAllBytes(file))._entries.Keys) Engine.BlankChild(g, n);
            }
            if (o != null) s_cache[(path, t)] = o;
            return o;
        }

        static string FindFile(string path)
        {
            if (path.Length == 0) return null;
            var root = Path.Combine(AppContext.BaseDirectory, "Resources");
            foreach (var ext in s_extensions)
            {
                var f = Path.Combine(root, path + ext);
                if (File.Exists(f)) return f;
            }
            return null;
        }

        internal static void ResetState()
        {
            foreach (var o in s_cache.Values) Engine.ReleaseAsset(o);
            s_cache.Clear();
        }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        internal Object _asset;
        public Object asset { get { return _asset; } }
    }

    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        internal TextAsset() : this(new byte[0]) { }
        internal TextAsset(byte[] bytes) { _bytes = bytes ?? new byte[0]; }
        internal TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? string.Empty)) { }
        public string text
        {
            get { return Decode(_bytes); }
        }

        /// <summary>UTF-8 text without a leading byte-order mark.</summary>
        internal static string Decode(byte[] bytes)
        {
            var s = Encoding.UTF8.GetString(bytes);
            return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
        }
    }

    public class Texture : Object
    {
        [SerializeField] int m_Width = 1, m_Height = 1;
        internal Texture() { }
        internal Texture(int width, int height) { m_Width = width; m_Height = height; }
        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    public sealed class Texture2D : Texture
    {
        internal Texture2D() : this(1, 1) { }
        public Texture2D(int width, int height) : base(width, height) { }
        // Nothing is drawn, so pixels are not kept.
        public void SetPixel(int x, int y, Color color) { }
        public void Apply() { }
    }

    public sealed class Sprite : Object
    {
        internal Rect _rect = new Rect(0, 0, 100, 100);
        internal Sprite() { }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { _rect = rect, name = texture != null ? texture.name : string.Empty };
        }
        internal Rect rect { get { return _rect; } }
    }

    public sealed class Material : Object
    {
        internal Material() { }
        // Nothing is drawn, so shader values are not kept.
        public void SetFloat(string name, float value) { }
    }

    /// <summary>A silent clip: blank clips last one second.</summary>
    public sealed class AudioClip : Object
    {
        internal float _length = 1f;
        internal AudioClip() { }
        public float length { get { return _length; } }
    }

    /// <summary>
    /// A downloaded bundle. Its bytes, read as a JSON object, name its assets: a string value is a text
    /// asset; any other value names an asset that loads as a blank placeholder. Other bytes give an empty
    /// bundle. LoadAsset of an unlisted name also gives a blank placeholder (null for a TextAsset).
    /// </summary>
    public sealed class AssetBundle : Object
    {
        internal readonly Dictionary<string, string> _entries = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<(string, Type), Object> _loaded = new Dictionary<(string, Type), Object>();
        internal AssetBundle() { }

        internal static AssetBundle FromBytes(byte[] data)
        {
            var b = new AssetBundle();
            try
            {
                using (var doc = JsonDocument.Parse(data ?? new byte[0]))
                    if (doc.RootElement.ValueKind == JsonValueKind.Object)
                        foreach (var p in doc.RootElement.EnumerateObject())
                            b._entries[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : null;
            }
            catch (Exception) { }
            return b;
        }

        public bool Contains(string name) { return name != null && _entries.ContainsKey(name); }

        public T LoadAsset<T>(string name) where T : Object
        {
            if (_destroyed || name == null) return null;
            if (_loaded.TryGetValue((name, typeof(T)), out var o) && Object.Alive(o)) return (T)o;
            if (_entries.TryGetValue(name, out var text) && text != null && typeof(T).IsAssignableFrom(typeof(TextAsset)))
                o = new TextAsset(text) { name = name };
            else
                o = Engine.PlaceholderAsset(typeof(T), name);
            if (o != null) _loaded[(name, typeof(T))] = o;
            return (T)o;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (var o in _loaded.Values) Engine.ReleaseAsset(o);
            _loaded.Clear();
            _destroyed = true;
        }
    }
}
