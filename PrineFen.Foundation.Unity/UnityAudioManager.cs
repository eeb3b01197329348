/*
 * Manages app audio around one listener object created on initialization, which carries two 2D
 * sources: a looping music source that ignores listener volume, and a sound source. The enabled
 * flags of these two sources act as global switches. PlaySound and PlayMusic check them, the
 * MusicOn and SoundOn setters change and store them in user settings, and InitSettings restores
 * them at start. Play hands out one UnityAudioSource per clip on its own child object, cached by
 * clip, and RemoveAudioSource deletes such a child again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrineFen.Foundation.Unity {
  internal class UnityAudioManager : UnityServiceManager, IUnityAudioManager {

    private const string SoundOnValueName = "SoundOn";
    private const string MusicOnValueName = "MusicOn";

    [SerializeField, ReadOnlyField("Audio Listener")]
    private GameObject _audioListenerGo;

    private AudioSource _musicSource;
    private AudioSource _soundSource;

    /// <summary>
    /// One cached source per clip, each on its own child object; sources made with forceNewInstance
    /// are not added.
    /// </summary>
    private Dictionary<AudioClip, AudioSource> _clips = new Dictionary<AudioClip, AudioSource>();

    private EventHandler _soundSettingsChanged;
    private EventHandler _musicSettingsChanged;


    /// <summary>
    /// Removes the cache entry keyed by the source's clip, whichever source that entry holds, and
    /// destroys the given source's whole GameObject.
    /// </summary>
    internal void RemoveAudioSource(AudioSource source) {
      _clips.Remove(source.clip);
      Destroy(source.gameObject);
    }


    #region IUnityAppService members

    /// <summary>
    /// The listener object is created here, replacing any serialized reference. InitSettings runs
    /// last because it changes the two sources created just before it.
    /// </summary>
    protected override void OnInitialize() {
      base.OnInitialize();

      _audioListenerGo = gameObject.CreateChild("AudioListener", typeof(AudioListener));
      _musicSource = _audioListenerGo.AddComponent<AudioSource>();
      _musicSource.ignoreListenerVolume = true;
      _musicSource.spatialBlend = 0;
      _musicSource.loop = true;

      _soundSource = _audioListenerGo.AddComponent<AudioSource>();
      _soundSource.spatialBlend = 0;

      InitSettings();
    }
    #endregion

    #region IAudioManager Members

    public event EventHandler MusicSettingsChanged {
      add { _musicSettingsChanged += value; }
      remove { _musicSettingsChanged -= value; }
    }

    public event EventHandler SoundSettingsChanged {
      add { _soundSettingsChanged += value; }
      remove { _soundSettingsChanged -= value; }
    }

    public AudioSource MusicSource { get { return _musicSource; } }

    public AudioSource SoundSource { get { return _soundSource; } }
    #endregion

    #region IUnityAudioManager Members

    /// <summary>
    /// The getter falls back to the manager's own object when the listener has no parent. The
    /// setter reparents without keeping world position and zeroes local position and rotation, so
    /// the listener sits exactly on the new parent; null moves it back under the manager.
    /// </summary>
    public GameObject ListenerParentGo {
      get {
        var parent = _audioListenerGo.transform.parent;
        if (parent != null)
          return parent.gameObject;
        return gameObject;
      }
      set {
        if (value != null)
          _audioListenerGo.transform.SetParent(value.transform, false);
        else
          _audioListenerGo.transform.SetParent(transform, false);
        _audioListenerGo.transform.localPosition = Vector3.zero;
        _audioListenerGo.transform.localRotation = Quaternion.identity;
      }
    }


    public void PlaySound(GameObject go, bool resetIfAlreadyPlaying) {
      if (go != null)
        PlaySound(go.GetComponent<AudioSource>(), resetIfAlreadyPlaying);
    }

    /// <summary>
    /// Plays only when the source is active and the global sound switch is on.
    /// resetIfAlreadyPlaying set to true restarts a playing source; false leaves it running.
    /// </summary>
    public void PlaySound(AudioSource source, bool resetIfAlreadyPlaying) {
      if (source != null && source.isActiveAndEnabled && _soundSource.isActiveAndEnabled) {
        if (resetIfAlreadyPlaying || !source.isPlaying)
          source.Play();
      }
    }

    /// <summary>
    /// The clip is assigned even when music is off or the clip is null, but playback starts only
    /// when both allow it.
    /// </summary>
    public void PlayMusic(AudioClip clip) {
      _musicSource.clip = clip;
      if (clip != null && _musicSource.isActiveAndEnabled)
        _musicSource.Play();
    }

    /// <summary>
    /// A source that is already playing is left alone rather than restarted.
    /// </summary>
    public void PlayMusic(AudioSource source) {
      if (source != null && source.isActiveAndEnabled && _musicSource.isActiveAndEnabled && !source.isPlaying)
        source.Play();
    }

    /// <summary>
    /// The clip is the cache key, so a null clip throws from the dictionary lookup. A cached clip
    /// returns its existing wrapper unless forceNewInstance asks for an extra source, which gets
    /// its own child object but is not cached.
    /// </summary>
    public IUnityAudioSource Play(AudioClip clip, bool forceNewInstance) {
      AudioSource source;
      if (_clips.TryGetValue(clip, out source)) {
        if (forceNewInstance) {
          // Create source for mono play
          var clipGo = gameObject.CreateChild(clip.name);

          source = clipGo.AddComponent<AudioSource>();
          source.playOnAwake = false;
          source.clip = clip;

          var clipSource = clipGo.AddComponent<UnityAudioSource>();
          clipSource.Initialize(source, this);

          return clipSource;
        }
        else
          return source.gameObject.GetComponent<UnityAudioSource>();
      }

      // Create source
      var go = gameObject.CreateChild(clip.name);

      source = go.AddComponent<AudioSource>();
      source.playOnAwake = false;
      source.clip = clip;

      var audioSource = go.AddComponent<UnityAudioSource>();
      audioSource.Initialize(source, this);

      _clips.Add(clip, source);

      return audioSource;
    }
    #endregion

    /// <summary>
    /// Mathf.Approximately keeps near-equal writes from firing the change event. Volumes are not
    /// stored in user settings.
    /// </summary>
    public float MusicVolume {
      get { return _musicSource.volume; }
      set {
        if (!Mathf.Approximately(_musicSource.volume, value)) {
          _musicSource.volume = value;
          if (_musicSettingsChanged != null)
            _musicSettingsChanged(this, EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// Reads isActiveAndEnabled, so music reads as off while the listener object is inactive, even
    /// if the source is enabled. Writing changes enabled and mute together, raises the event and
    /// stores the new flag.
    /// </summary>
    public bool MusicOn {
      get { return _musicSource.isActiveAndEnabled; }
      set {
        if (_musicSource.enabled != value) {
          _musicSource.enabled = value;
          _musicSource.mute = !value;
          if (_musicSettingsChanged != null)
            _musicSettingsChanged(this, EventArgs.Empty);
          AppTools.UserSettings.SetValue(MusicOnValueName, value);
        }
      }
    }

    public float SoundVolume {
      get { return _soundSource.volume; }
      set {
        if (!Mathf.Approximately(_soundSource.volume, value)) {
          _soundSource.volume = value;
          if (_soundSettingsChanged != null)
            _soundSettingsChanged(this, EventArgs.Empty);
        }
      }
    }

    public bool SoundOn {
      get { return _soundSource.isActiveAndEnabled; }
      set {
        if (_soundSource.enabled != value) {
          _soundSource.enabled = value;
          _soundSource.mute = !value;
          if (_soundSettingsChanged != null)
            _soundSettingsChanged(this, EventArgs.Empty);
          AppTools.UserSettings.SetValue(SoundOnValueName, value);
        }
      }
    }


    #region IAppServiceManager Members

    public override string Name { get { return "AudioManager"; } }

    #endregion


    /// <summary>
    /// Only flags already stored are applied, and only enabled is set, without mute or change
    /// events.
    /// </summary>
    private void InitSettings() {
      bool enabled;
      if (AppTools.UserSettings.GetValue(SoundOnValueName, out enabled))
        _soundSource.enabled = enabled;
      if (AppTools.UserSettings.GetValue(MusicOnValueName, out enabled))
        _musicSource.enabled = enabled;
    }
  }

  /// <summary>
  /// A clip's source made by the audio manager; Play goes through the manager, so the sound switch
  /// applies. It counts as completed while it is not playing.
  /// </summary>
  internal class UnityAudioSource : MonoBehaviour, IUnityAudioSource {

    private AudioSource _source;
    private UnityAudioManager _manager;
    private WaitUntil _handle;


    /// <summary>
    /// Must be called before use, since every member goes through the source and manager stored
    /// here.
    /// </summary>
    internal void Initialize(AudioSource source, UnityAudioManager manager) {
      _source = source;
      _manager = manager;
      _handle = new WaitUntil(() => IsCompleted);
    }

    public AudioClip Clip { get { return _source.clip; } }

    public bool Loop { get { return _source.loop; } set { _source.loop = value; } }

    public float Phase { get { return _source.time; } set { _source.time = value; } }

    public float Volume { get { return _source.volume; } set { _source.volume = value; } }

    public void Play() {
      _manager.PlaySound(_source, true);
    }

    public void Stop() {
      _source.Stop();
    }

    public void Pause() {
      _source.Pause();
    }

    public object WaitHandle { get { return _handle; } }

    /// <summary>
    /// isPlaying is false while paused as well as stopped, so a pause also completes the wait
    /// handle.
    /// </summary>
    public bool IsCompleted { get { return !_source.isPlaying; } }
  }
}
