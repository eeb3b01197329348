using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Interface AppState's Input Manager.
    /// </summary>
    public interface IUnityAppStateInputManager
    {
        /// <summary>
        /// Get / Set Enabled for the input manager. Turning this off causes the input manager to stop sending gestures.
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// High level game class that handles input.
        /// </summary>
        GameObject Root { get; }

        /// <summary>
        /// Create a Tap Gesture Recognizer to record taps on the UI.
        /// </summary>
        /// <param name="numberOfTouchesRequired">Number of touches that must occur in order for the touch to be recognized as a tap.</param>
        /// <returns>Instance of a Tap Gesture Recognizer.</returns>
        ITapGestureRecognizer CreateTapRecognizer(int numberOfTouchesRequired);

        /// <summary>
        /// Create a Long Press Gesture Recognizer to record when a player is long pressing the screen.
        /// </summary>
        /// <returns>Instance of a Long Press Gesture Recognizer.</returns>
        ILongPressGestureRecognizer CreateLongPressRecognizer();

        /// <summary>
        /// Create a Pan Gesture Recognizer to record when a player is continuously dragging a finger on the screen.
        /// </summary>
        /// <param name="minimumNumberOfTouches">Minimum number of fingers that must be detected by the recognizer.</param>
        /// <param name="maximumNumberOfTouches">Maximum number of fingers that must be detected by the recognizer.</param>
        /// <returns>Instance of a Pan Gesture Recognizer.</returns>
        IPanGestureRecognizer CreatePanRecognizer(int minimumNumberOfTouches, int maximumNumberOfTouches);

        /// <summary>
        /// Create a Pinch Gesture Recognizer to check for two-finger pinch gestures.
        /// </summary>
        /// <returns>Instance of a Pinch Gesture Recognizer.</returns>
        IPinchGestureRecognizer CreatePinchRecognizer();
    }
}
