using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Controls UI frame and popup logic
    /// </summary>
    public interface IUnityUiController
    {
        /// <summary>
        /// Reference to virtual world camera. This is used for screen to world translation.
        /// </summary>
        Camera MainCamera { get; set; }

        /// <summary>
        /// Reference to UI space camera. This camera renders UI elements.
        /// </summary>
        Camera UiCamera { get; }

        /// <summary>
        /// Checks to see whether specific UI layer is enabled.
        /// </summary>
        /// <param name="layer">UI layer identifier.</param>
        /// <returns>True if UI layer is enabled.</returns>
        bool IsLayerEnabled(UiLayerId layer);

        /// <summary>
        /// Enables/disables specific UI layer.
        /// </summary>
        /// <param name="layer">UI layer identifier.</param>
        /// <param name="enabled">True to enable UI layer. False to disable it.</param>
        void EnableLayer(UiLayerId layer, bool enabled);

        /// <summary>
        /// Updates all frames.
        /// </summary>
        void UpdateFrames();

        /// <summary>
        /// Closes all UI popups.
        /// </summary>
        void CloseAllPopups();
    }
}
