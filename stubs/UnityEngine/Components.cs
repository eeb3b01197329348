// Stand-in for the UnityEngine engine API (host not rebuilt): built-in components with no picture or sound —
// Camera (Camera.main is a placeholder camera when none is tagged), Canvas, AudioSource (plays silently
// for the clip's length in game time; a destroyed one throws), AudioListener, Animation/Animator/AnimationClip/AnimationCurve
// (record what they are told), ParticleSystem, Collider2D, Physics2D (hits nothing), GUI (draws nothing).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Camera : Behaviour
    {
        static Camera s_placeholder;
        [SerializeField] float m_Depth = -1;
        [SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;

        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
        public float aspect { get { return Screen.width / (float)Screen.height; } }
        /// <summary>
        /// The position comes back unchanged, with no projection through the camera as Unity does.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }

        /// <summary>The first enabled camera tagged MainCamera; else a placeholder camera kept across scenes.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.Objects)
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                        foreach (var c in go._components)
                            if (c is Camera cam && !cam._destroyed && cam.enabled) return cam;
                if (s_placeholder == null)
                {
                    var go = Engine.Placeholder("Main Camera", false);
                    go.tag = "MainCamera";
                    Object.DontDestroyOnLoad(go);
                    s_placeholder = go.AddComponent<Camera>();
                }
                return s_placeholder;
            }
        }
        internal static void ResetState() { s_placeholder = null; }
    }

    public sealed class Canvas : Behaviour, IRectComponent
    {
        [SerializeField] RenderMode m_RenderMode;
        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
    }

    public sealed class CanvasRenderer : Component { }

    public class Collider2D : Behaviour { }

    public struct RaycastHit2D
    {
        public Collider2D collider { get { return null; } }
    }

    public sealed class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return default(RaycastHit2D); }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] bool m_Loop, m_Mute, m_PlayOnAwake = true, m_IgnoreListenerVolume;
        [SerializeField] float m_Volume = 1f, m_SpatialBlend;
        bool _playing, _paused;
        double _startedAt;
        float _pausedAt;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool ignoreListenerVolume { get { return m_IgnoreListenerVolume; } set { m_IgnoreListenerVolume = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float spatialBlend { get { return m_SpatialBlend; } set { m_SpatialBlend = value; } }

        /// <summary>Playing until the clip's length of game time has passed (always, when looping).</summary>
        public bool isPlaying
        {
            get
            {
                if (!_playing || _paused) return false;
                float len = m_Clip != null ? m_Clip.length : 0f;
                return m_Loop ? len > 0 : Engine.Now - _startedAt < len;
            }
        }
        public float time
        {
            get { return _playing ? (_paused ? _pausedAt : (float)(Engine.Now - _startedAt)) : 0f; }
            set { _startedAt = Engine.Now - value; _pausedAt = value; }
        }

        public void Play() { Alive(); _playing = true; _paused = false; _startedAt = Engine.Now; }
        public void Stop() { Alive(); _playing = false; _paused = false; }
        public void Pause() { Alive(); if (_playing && !_paused) { _pausedAt = time; _paused = true; } }
        public void UnPause() { Alive(); if (_paused) { _paused = false; _startedAt = Engine.Now - _pausedAt; } }
        /// <summary>A destroyed source throws when played, stopped or paused, as on a device.</summary>
        void Alive() { if (_destroyed) throw new NullReferenceException("The object of type 'AudioSource' has been destroyed but you are still trying to access it."); }
        /// <summary>
        /// Does nothing, so no clip is played and isPlaying and time are not affected, whereas
        /// Unity plays the clip once over the current sound.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public sealed class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }
    }

    /// <summary>A clip; nothing is animated.</summary>
    public sealed class AnimationClip : Object
    {
        public AnimationClip() { }
        public bool legacy { get; set; }
        public void ClearCurves() { }
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) { }
    }

    /// <summary>Legacy animation: keeps clips by name; playing one animates nothing.</summary>
    public sealed class Animation : Behaviour, IEnumerable
    {
        [SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
        [SerializeField] List<string> m_Names = new List<string>();

        public void AddClip(AnimationClip clip, string newName)
        {
            int i = m_Names.IndexOf(newName);
            if (i >= 0) m_Clips[i] = clip; else { m_Names.Add(newName); m_Clips.Add(clip); }
        }
        public AnimationClip GetClip(string name) { int i = m_Names.IndexOf(name); return i >= 0 ? m_Clips[i] : null; }
        public bool Play(string animation)
        {
            return m_Names.IndexOf(animation) >= 0;
        }
        public IEnumerator GetEnumerator() { return m_Clips.ToArray().GetEnumerator(); }
    }

    /// <summary>Nothing is animated.</summary>
    public sealed class Animator : Behaviour
    {
        [SerializeField] float m_Speed = 1f;
        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        public void Play(string stateName, int layer, float normalizedTime) { }
    }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] float m_Duration = 1f;
        public MainModule main { get { return new MainModule(this); } }

        public struct MainModule
        {
            readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }
            public float duration { get { return _ps != null ? _ps.m_Duration : 0f; } }
        }
    }

    public sealed class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawTexture(Rect position, Texture image) { }
    }
}
