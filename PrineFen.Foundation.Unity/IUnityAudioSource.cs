using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Represents a playable audio file.
    /// </summary>
    public interface IUnityAudioSource : IAudioSource, IAsyncWaitHandle
    {
        /// <summary>
        /// Get the associated Unity AudioClip.
        /// </summary>
        AudioClip Clip { get; }
    }
}
