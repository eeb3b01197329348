using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Interface for Fade Transitions.
    /// </summary>
    public interface IUnityAppFadeTransition : IUnityAppStateTransition
    {
        /// <summary>
        /// Transition time.
        /// </summary>
        float FadeTime { get; set; }

        /// <summary>
        /// Fade color.
        /// </summary>
        Color FadeColor { get; set; }
    }
}
