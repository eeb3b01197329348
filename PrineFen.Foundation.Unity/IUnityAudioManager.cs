using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Interface for Audio Player.
    /// </summary>
    public interface IUnityAudioManager : IAudioManager
    {
        /// <summary>
        /// Associated music source.
        /// </summary>
        AudioSource MusicSource { get; }

        /// <summary>
        /// Associated sound source.
        /// </summary>
        AudioSource SoundSource { get; }
        
        /// <summary>
        /// Gets and sets the GameObject that will be used to parent new listeners.
        /// </summary>
        GameObject ListenerParentGo { get; set; }

        /// <summary>
        /// Play a new sound.
        /// </summary>
        /// <param name="go">GameObject to play on.</param>
        /// <param name="resetIfAlreadyPlaying">Whether to restart the sound of it's already playing.</param>
        void PlaySound(GameObject go, bool resetIfAlreadyPlaying = false);

        /// <summary>
        /// Play a new sound.
        /// </summary>
        /// <param name="source">Audio source to play.</param>
        /// <param name="resetIfAlreadyPlaying">Whether to restart the sound of it's already playing.</param>
        void PlaySound(AudioSource source, bool resetIfAlreadyPlaying = false);
        
        /// <summary>
        /// Play a new music clip.
        /// </summary>
        /// <param name="clip">AudioClip to play.</param>
        void PlayMusic(AudioClip clip);

        /// <summary>
        /// Play new music.
        /// </summary>
        /// <param name="source">Audio source to play..</param>
        void PlayMusic(AudioSource source);

        /// <summary>
        /// Play unity audio source.
        /// </summary>
        /// <param name="clip">Unity AudioClip to play.</param>
        /// <param name="forceNewInstance">Whether to create a completely new audio source for this audio clip.</param>
        /// <returns>The playing audio source.</returns>
        IUnityAudioSource Play(AudioClip clip, bool forceNewInstance = true);
    }
}
