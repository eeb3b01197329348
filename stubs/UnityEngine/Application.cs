// Stand-in for the UnityEngine engine API (host not rebuilt): Application (an Android phone; settings from
// the environment), Debug (lines on standard output), PlayerPrefs (JSON file in the data folder), Caching,
// Screen, SystemInfo, Input (no touches), JsonUtility, SerializeField/PropertyAttribute, and their enums.
// Environment: BELRITRA_DATA_DIR (data folder, default ~/.belritra), BELRITRA_INTERNET ("1": reachable).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Platform, language, version and names below are fixed values, while Unity reports the
    /// running device and the project's player settings.
    /// </summary>
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian = 18, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public sealed class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static string version { get { return "1.0"; } }
        public static string bundleIdentifier { get { return "com.prinefen.belritra"; } }
        public static string productName { get { return "BelriTra"; } }
        public static string unityVersion { get { return "5.6.0f3"; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath { get { return Engine.DataDir; } }
        /// <summary>Read-only files shipped with the program: StreamingAssets/ beside it (none are shipped).</summary>
        public static string streamingAssetsPath { get { return System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static string temporaryCachePath { get { var d = System.IO.Path.Combine(Engine.DataDir, "Temp"); System.IO.Directory.CreateDirectory(d); return d; } }
        public static NetworkReachability internetReachability
        {
            get { return Environment.GetEnvironmentVariable("BELRITRA_INTERNET") == "1" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }

        /// <summary>
        /// Only logs the URL and records it in EngineLoop.OpenedUrls; nothing is opened, whereas
        /// Unity hands the URL to the system browser or app.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
            EngineLoop.OpenedUrls.Add(url);
        }

        /// <summary>
        /// Only writes a log line and the program keeps running, whereas Unity closes the player
        /// (and ignores the call in the editor).
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
        }

        [ThreadStatic] static bool s_raising;

        /// <summary>Tells the listeners of a log line; a line logged by a listener itself is not passed on again.</summary>
        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            var h = logMessageReceived;
            if (h == null || s_raising) return;
            s_raising = true;
            try { h(condition, stackTrace, type); }
            finally { s_raising = false; }
        }

        internal static void ResetState() { logMessageReceived = null; targetFrameRate = -1; }
    }

    public sealed class Debug
    {
        static readonly object s_lock = new object();

        static void Write(string prefix, string message, string stack, LogType type)
        {
            lock (s_lock) Console.Out.WriteLine(prefix + " " + message);
            Application.Raise(message, stack, type);
        }

        public static void Log(object message) { Write("[Log]", Str(message), string.Empty, LogType.Log); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Write("[Warning]", Str(message), string.Empty, LogType.Warning); }
        public static void LogError(object message) { Write("[Error]", Str(message), new System.Diagnostics.StackTrace(1, true).ToString(), LogType.Error); }
        public static void LogException(Exception exception)
        {
            if (exception == null) { LogError("LogException: null"); return; }
            var st = exception.StackTrace ?? string.Empty;
            var first = st.Split('\n')[0].Trim();
            var text = exception.GetType().FullName + ": " + exception.Message;
            lock (s_lock) Console.Out.WriteLine("[Exception] " + text + (first.Length > 0 ? " (" + first + ")" : ""));
            Application.Raise(text, st, LogType.Exception);
        }

        static string Str(object o) { return o == null ? "Null" : o.ToString(); }
    }

    /// <summary>Key-value settings kept in memory and written to PlayerPrefs.json in the data folder on Save.</summary>
    public sealed class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, string> strings = new Dictionary<string, string>();
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
        }
        static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        static Store s_store;
        static string FilePath { get { return Path.Combine(Engine.DataDir, "PlayerPrefs.json"); } }

        static Store Data
        {
            get
            {
                if (s_store != null) return s_store;
                try { s_store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), s_json) : null; }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: unreadable file ignored: " + e.Message); }
                s_store = s_store ?? new Store();
                s_store.strings = s_store.strings ?? new Dictionary<string, string>();
                s_store.ints = s_store.ints ?? new Dictionary<string, int>();
                s_store.floats = s_store.floats ?? new Dictionary<string, float>();
                return s_store;
            }
        }

        public static bool HasKey(string key) { var d = Data; return d.strings.ContainsKey(key) || d.ints.ContainsKey(key) || d.floats.ContainsKey(key); }
        public static void DeleteKey(string key) { var d = Data; d.strings.Remove(key); d.ints.Remove(key); d.floats.Remove(key); }
        public static void DeleteAll() { s_store = new Store(); }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue) { return Data.strings.TryGetValue(key, out var v) ? v : defaultValue; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Data.ints.TryGetValue(key, out var v) ? v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Data.floats.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetString(string key, string value) { DeleteKey(key); Data.strings[key] = value ?? string.Empty; }
        public static void SetInt(string key, int value) { DeleteKey(key); Data.ints[key] = value; }
        public static void SetFloat(string key, float value) { DeleteKey(key); Data.floats[key] = value; }

        public static void Save()
        {
            try { File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, s_json)); }
            catch (Exception e) { Debug.LogError("PlayerPrefs.Save failed: " + e.Message); }
        }

        internal static void ResetState() { s_store = null; }
    }

    /// <summary>Downloaded bundles kept in the data folder's Cache/ by file name (the URL without domain, path and
    /// query, as the engine identifies a cached bundle) and version hash.</summary>
    public sealed class Caching
    {
        public static int expirationDelay { get; set; } = 150 * 24 * 3600;
        public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;
        internal static string Folder { get { return Path.Combine(Engine.DataDir, "Cache"); } }

        internal static string PathFor(string url, Hash128 hash)
        {
            var name = url.Split('?')[0];
            var key = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(name.Substring(name.LastIndexOf('/') + 1) + "#" + hash));
            return Path.Combine(Folder, Convert.ToHexString(key));
        }

        public static bool IsVersionCached(string url, Hash128 hash) { return File.Exists(PathFor(url, hash)); }

        public static bool CleanCache()
        {
            try { if (Directory.Exists(Folder)) Directory.Delete(Folder, true); return true; }
            catch (Exception) { return false; }
        }
    }

    /// <summary>
    /// The size is always 1920 by 1080, while Unity reports the actual screen or window size.
    /// </summary>
    public sealed class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public sealed class SystemInfo
    {
        /// <summary>
        /// Device type, model and system name are fixed values, while Unity reads them from the
        /// device.
        /// </summary>
        public static DeviceType deviceType { get { return DeviceType.Handheld; } }
        public static string deviceModel { get { return "BelriTra Stand-in Phone"; } }
        public static string operatingSystem { get { return "Android OS 7.0 / API-24"; } }
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public sealed class Input
    {
        public static Touch[] touches { get { return new Touch[0]; } }
        public static int touchCount { get { return 0; } }
        /// <summary>
        /// The mouse is always at zero and no button is ever released, whatever button number is
        /// passed, while Unity reads the real pointer and buttons.
        /// </summary>
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static bool GetMouseButtonUp(int button) { return false; }
    }

    /// <summary>Public fields (and [SerializeField] ones System.Text.Json can see) to and from JSON.</summary>
    public sealed class JsonUtility
    {
        static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default(T);
            try { return JsonSerializer.Deserialize<T>(json, s_json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }
        /// <summary>
        /// System.Text.Json also writes public properties, which Unity's JsonUtility never
        /// serializes.
        /// </summary>
        public static string ToJson(object obj) { return obj == null ? string.Empty : JsonSerializer.Serialize(obj, obj.GetType(), s_json); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute { }
}
