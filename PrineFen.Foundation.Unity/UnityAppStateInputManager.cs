/*
 * Per-state input root: a GameObject whose active flag is the state's input switch. Gesture
 * recognizers are created through the shared input manager and bound to this object. Initialize
 * stores the manager and parent state and deactivates the object, so input starts off until
 * Enabled is set.
 */
using UnityEngine;

namespace PrineFen.Foundation.Unity {
  internal sealed class UnityAppStateInputManager : MonoBehaviour, IUnityAppStateInputManager {

    private IInputManager _inputManager;
    private UnityAppState _parentState;


    internal void Initialize(IInputManager inputManager, UnityAppState parentState) {
      _inputManager = inputManager;
      _parentState = parentState;
      gameObject.SetActive(false);
    }


    #region IAppStateInputManager Members

    /// <summary>
    /// Acts only on a real change. For a view controller, each content item's UI input is switched
    /// to match before the object itself is activated or deactivated.
    /// </summary>
    public bool Enabled {
      get { return gameObject.activeSelf; }
      set {
        if (gameObject.activeSelf != value) {
          var viewController = _parentState as UnityAppViewController;
          if (viewController != null) {
            foreach (var content in viewController.ContentManagerInternal.Content)
              content.EnableUiInput(value);
          }
          gameObject.SetActive(value);
        }
      }
    }

    public GameObject Root { get { return gameObject; } }


    public ITapGestureRecognizer CreateTapRecognizer(int numberOfTouchesRequired) {
      return _inputManager.CreateTapRecognizer(numberOfTouchesRequired, gameObject);
    }

    public ILongPressGestureRecognizer CreateLongPressRecognizer() {
      return _inputManager.CreateLongPressRecognizer(gameObject);
    }

    public IPanGestureRecognizer CreatePanRecognizer(int minimumNumberOfTouches, int maximumNumberOfTouches) {
      return _inputManager.CreatePanRecognizer(minimumNumberOfTouches, maximumNumberOfTouches, gameObject);
    }

    public IPinchGestureRecognizer CreatePinchRecognizer() {
      return _inputManager.CreatePinchRecognizer(gameObject);
    }
    
    #endregion
  }
}
