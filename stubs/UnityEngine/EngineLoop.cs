// Stand-in for the UnityEngine engine API (host not rebuilt): the frame loop in game time (EngineLoop, the
// stand-in's own driver API for hosts and tests), Time, and the coroutine yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Drives the engine stand-in. Each frame advances game time by <see cref="FrameTime"/> without sleeping
    /// (it only waits, up to a second of real time each, for web requests in flight and for work the game handed
    /// to background threads): pending async operations complete, Start for new behaviours, Update, coroutines,
    /// LateUpdate, end-of-frame coroutines, then pending Destroys. Not part of the engine's own API.
    /// </summary>
    public static class EngineLoop
    {
        /// <summary>Game seconds per frame.</summary>
        public const float FrameTime = (float)Engine.StepSeconds;

        /// <summary>URLs passed to Application.OpenURL, oldest first.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static void RunFrame() { Engine.RunFrame(); }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Engine.RunFrame(); }

        public static void RunSeconds(float s) { RunFrames((int)Math.Ceiling(s / Engine.StepSeconds - 1e-6)); }

        /// <summary>Runs frames until cond is true (checked before each frame) or maxSeconds of game time pass.</summary>
        public static bool RunUntil(Func<bool> cond, float maxSeconds)
        {
            double end = Engine.Now + maxSeconds;
            while (true)
            {
                if (cond()) return true;
                if (Engine.Now >= end - 1e-6) return false;
                Engine.RunFrame();
            }
        }

        /// <summary>The app goes to the background (true) or comes back (false): OnApplicationFocus/OnApplicationPause.</summary>
        public static void Pause(bool paused)
        {
            if (paused) { Engine.SendAll(Msg.OnApplicationFocus, false); Engine.SendAll(Msg.OnApplicationPause, true); }
            else { Engine.SendAll(Msg.OnApplicationPause, false); Engine.SendAll(Msg.OnApplicationFocus, true); }
        }

        /// <summary>The app quits: OnApplicationQuit to every behaviour, every object destroyed, PlayerPrefs saved.</summary>
        public static void Quit()
        {
            Engine.SendAll(Msg.OnApplicationQuit, null);
            Engine.DestroyAll();
            PlayerPrefs.Save();
        }

        /// <summary>
        /// A hard restart for tests: every object is dropped without messages and all engine state is cleared
        /// (time, scenes, resources, PlayerPrefs memory, log listeners, TinyIoC's Current). Saved PlayerPrefs
        /// are read back from the data folder on next use.
        /// </summary>
        public static void Reset()
        {
            Engine.ResetAll();
            SceneManagement.SceneManager.ResetState();
            Resources.ResetState();
            PlayerPrefs.ResetState();
            Application.ResetState();
            Camera.ResetState();
            EventSystems.EventSystem.ResetState();
            AudioListener.pause = false;
            Random.ResetState();
            WWW.CancelAll();
            TinyIoC.TinyIoCContainer.ResetCurrent();
            OpenedUrls.Clear();
        }

        /// <summary>Every component of type T (a class or interface) on live objects.</summary>
        public static T[] FindComponents<T>(bool includeInactive) where T : class
        {
            var list = new List<T>();
            foreach (var go in Engine.Objects)
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (var c in go._components) if (!c._destroyed && c is T t) list.Add(t);
            }
            return list.ToArray();
        }

        /// <summary>
        /// A placeholder root object in the active scene, standing for one of a scene that is not shipped:
        /// children looked up by name and concrete components asked for are made blank on first request.
        /// </summary>
        public static GameObject CreatePlaceholder(string name) { return Engine.Placeholder(name, false); }
    }

    public sealed class Time
    {
        public static float deltaTime { get { return (float)Engine.StepSeconds; } }
        public static float fixedDeltaTime { get { return (float)Engine.StepSeconds; } }
        public static float time { get { return (float)Engine.Now; } }
        public static float realtimeSinceStartup { get { return (float)Engine.Now; } }
        public static int frameCount { get { return Engine.Frame; } }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly List<IEnumerator> Stack = new List<IEnumerator>();
        internal MonoBehaviour Owner;
        internal bool Done, EndOfFrame;
        internal int ResumeFrame;
        internal Func<bool> Ready;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return !_predicate(); } }
    }

    /// <summary>Completes at the start of the frame after it was made (scene loads, resource loads, unloads).</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool _done;
        public bool isDone { get { return _done; } }
        public float progress { get { return _done ? 1f : 0f; } }
    }
}
