/*
 * Holds the app's service references, filled in through internal setters, and turns popup requests
 * into app states. Each popup method localizes its texts, builds a UnityPopupController and pushes
 * a state of the configured box type with that controller as arguments. It then returns the
 * controller so the caller can follow the popup.
 */
using System;
using UnityEngine;

namespace PrineFen.Foundation.Unity {
  internal class UnityAppServices : MonoBehaviour, IUnityAppStateContext, IAppServices {

    /// <summary>
    /// State types that the popup methods pass to PushState for confirmation, message and wait
    /// boxes respectively.
    /// </summary>
    internal Type ConfirmationBoxType { get; set; }
    internal Type MessageBoxType { get; set; }
    internal Type WaitBoxType { get; set; }


    public IUnityAudioManager AudioManager { get; internal set; }

    public IConsole Console { get; internal set; }

    public IFileSystem FileSystem { get; internal set; }

    public IInputManager InputManager { get; internal set; }

    public ILocalizationManager LocalizationManager { get; internal set; }

    public IUnityResourceManager ResourceManager { get; internal set; }

    public IUnitySceneManager SceneManager { get; internal set; }

    public IAppStateManager StateManager { get; internal set; }

    public IThreadManager ThreadManager { get; internal set; }

    public IUserSettings UserSettings { get; internal set; }


    public IPopupController ConfirmationBox(string message, string title, PopupMessageTypeId messageType) {
      var controller = new UnityPopupController(PopupTypeId.Confirmation, LocalizationManager.GetText(message), LocalizationManager.GetText(title), messageType);
      StateManager.PushState(ConfirmationBoxType, new UnityPopupControllerArgs(controller));
      return controller;
    }

    public IPopupController MessageBox(string message, string title, PopupMessageTypeId messageType) {
      var controller = new UnityPopupController(PopupTypeId.Message, LocalizationManager.GetText(message), LocalizationManager.GetText(title), messageType);
      StateManager.PushState(MessageBoxType, new UnityPopupControllerArgs(controller));
      return controller;
    }

    /// <summary>
    /// Notifications have no implementation here; every call throws NotSupportedException.
    /// </summary>
    public IPopupController Notification(string text, PopupMessageTypeId messageType) {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Wait boxes carry only a localized message: the title is empty and the message type is always
    /// Information.
    /// </summary>
    public IPopupController WaitBox(string message) {
      var controller = new UnityPopupController(PopupTypeId.Wait, LocalizationManager.GetText(message), string.Empty, PopupMessageTypeId.Information);
      StateManager.PushState(WaitBoxType, new UnityPopupControllerArgs(controller));
      return controller;
    }
  }
}
