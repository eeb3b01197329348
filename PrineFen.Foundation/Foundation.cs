namespace PrineFen.Foundation
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using PrineFen.Foundation.Serialization;

    #region enums

    /// <summary>
    /// Status passes from Initialized to Pending, then ends as Success or Failure.
    /// </summary>
    public enum AsyncOperationStatusId
    {
        Initialized, // operation has been initialized
        Pending,     // operation started and in progress
        Success,     // operation completed with success
        Failure,     // operation completed with error
        Undefined = Initialized,
        NotStarted = Initialized,
        Running = Pending,
        Failed = Failure,
    }

    public enum FolderId
    {
        ApplicationData,        // Stores per-account data of the application.
        ApplicationTemp,        // Stores per-run cache data of the application.
        ApplicationResources,   // Stores per-install immutable resource data of the application. Read-only.
        /// <summary>
        /// Despite the name, this folder is described as device-identity data and is read-only.
        /// </summary>
        Documents,              // Stores device-identity specific data of the device hardware. Read-only.
    }

    public enum GestureInputSourceId
    {
        Touchpad,
        Mouse,
    }

    public enum GesturePhaseId
    {
        Undefined,
        Began,      // The beginning of a gesture.
        Updated,    // Gesture state is updated.
        Ended,      // The end of a gesture or a single gesture instance.
    }
    public enum GestureRecognizerStateId
    {
        Ready,                      // The gesture recognizer is in its default state.
        Started,                    // The gesture recognizer recognizes the start of a gesture.
        Paused,                     // The gesture recognizer observes the pause of an ongoing gesture.
        Ended,                      // The gesture recognizer recognizes the end of a gesture with an expected outcome.
        Failed,                     // The gesture recognizer fails to detect the gesture.
        Cancelled,                  // The gesture recognizer cannot fulfill the gesture due to some system event being triggered.
    }

    public enum PopupMessageTypeId
    {
        Default,
        Success,
        Warning,
        Error,
        Information,
        Question,
        Ok = Default, // a message with an OK button only
    }

    public enum PopupCommandId
    {
        None,
        Ok,
        Cancel,
        Yes,
        No,
        OkPressed = Ok,
        YesReply = Ok, // the message box's OK button is the confirmation box's Yes
    }

    #endregion

    #region interfaces

    public interface IAppServices
    {
        // Properties
        IConsole Console { get; }
        IUserSettings UserSettings { get; }
        ILocalizationManager LocalizationManager { get; }
        IFileSystem FileSystem { get; }
        IInputManager InputManager { get; }
        IThreadManager ThreadManager { get; }
        IAppStateManager StateManager { get; }
    }

    public interface IAsyncWaitHandle
    {
        // Properties
        object WaitHandle { get; }
        bool IsCompleted { get; }
    }

    public interface IAsyncWaitHandle<T> : IAsyncWaitHandle
    {
        // Properties
        T Result { get; }
    }

    // Represents a typed/untyped asynchronous operation. Contains basic functionality for tracking
    // the status of the wrapped operation.
    public interface IAsyncOperation : IAsyncWaitHandle, INamedContext
    {
        // Properties
        AsyncOperationStatusId Status { get; }
        float Progress { get; }
        string StatusText { get; }
        bool IsCompletedSuccessfully { get; }
    }

    public interface IAsyncOperationController
    {
        void Success();
        void Cancel();
        /// <summary>
        /// The controller side completes an operation; a queue's progress is read through
        /// IAsyncOperation.
        /// </summary>
        void Fail(string error);
    }

    // Represents a typed/untyped asynchronous operation. Contains basic functionality for tracking
    // the status of the wrapped operation. Provides explicit access to the result of the operation.
    public interface IAsyncOperation<T> : IAsyncOperation
    {
        // Properties
        T Result { get; }
    }

    public interface IAsyncQueueItemFactory
    {
        /// <summary>
        /// The factory delegate is assumed to be invoked when the queue reaches the item, not when
        /// the item is created.
        /// </summary>
        IAsyncQueueItem CreateItem(string itemName, Func<object> opFactory);
        IAsyncQueueItem CreateItemGroup(string groupName);
    }

    public interface IAsyncQueueItem : IAsyncQueueItemFactory, INamedContext
    {
        // Events
        event EventHandler OperationCompleted; // Invoked when the operation is completed
        event EventHandler OperationCompletedSuccessfully; // Invoked when the operation is completed successfully
        event EventHandler OperationFailed; // Invoked when the operation ended with error

        // Properties
        IAsyncOperation Operation { get; } // The attached IAsyncOperation object if any
        /// <summary>
        /// Weights set each item's share of the queue progress; for example, items weighted 1 and 3
        /// contribute 25% and 75%.
        /// </summary>
        float Weight { get; set; } // Item weight in some arbitrary unit. Default: 1.0
        /// <summary>
        /// When set, a failing item is assumed not to fail the whole queue or become FailedItem.
        /// </summary>
        bool IgnoreOperationError { get; set; } // Specify that failure of the task should be ignored. Default: false
    }

    public interface IAsyncQueue : IAsyncOperation, IAsyncQueueItemFactory
    {
        /// <summary>
        /// Holds the item whose failure ended the queue, presumably null while nothing has failed.
        /// </summary>
        IAsyncQueueItem FailedItem { get; }
    }

    // Represents the major input service of the application
    public interface IInputManager : IServiceManager, INamedContext
    {
        // Determines whether an instance of the input manager is enabled to receive input events.
        bool Enabled { get; set; }

        // Creates a tap gesture recognizer for taps.
        ITapGestureRecognizer CreateTapRecognizer(int numberOfTouchesRequired, object owner = null);

        // Creates a long press gesture recognizer for long presses (press and hold).
        ILongPressGestureRecognizer CreateLongPressRecognizer(object owner = null);

        // Creates a pan gesture recognizer for pans or dragging.
        IPanGestureRecognizer CreatePanRecognizer(int minimumNumberOfTouches, int maximumNumberOfTouches, object owner = null);

        // Creates a pinch gesture recognizer for pinch-zooming.
        IPinchGestureRecognizer CreatePinchRecognizer(object owner = null);
    }

    // The topmost interface for all gesture recognizers.
    public interface IGestureRecognizer
    {
        // Determines whether an instance of the gesture recognizer is enabled to receive touches.
        bool Enabled { get; set; }

        // The current state of the gesture recognizer.
        GestureRecognizerStateId State { get; }

        // The object encapsulating information about the touches associated with the gesture.
        IGestureInfo TouchInfo { get; }

        // The gesture recognizer’s delegate object.
        Action<IGestureRecognizer> Delegate { get; set; }

        // Specifies that failure of another recognizer is required for this recognizer to take any further action.
        void RequireGestureRecognizerToFail(IGestureRecognizer other);

        // Resets the gesture recognizer to its initial state.
        void Reset();
    }

    // Recognizes tap gestures.
    // Recognizes touch-and-hold gestures.
    public interface ILongPressGestureRecognizer : IGestureRecognizer
    {
        // The minimum period of time that a single finger must touch the screen.
        float MinimumPressDuration { get; set; }
    }

    // Recognizes pan or dragging gestures.
    public interface IPanGestureRecognizer : IGestureRecognizer
    {
        // The minimum number of fingers that must touch the screen for the gesture to be recognized.
        int MinimumNumberOfTouches { get; }

        // The maximum number of fingers that can touch the screen for the gesture to be recognized.
        int MaximumNumberOfTouches { get; }

        // The distance between when the touches first touched down and when they entered a recognized state.
        // The gesture is not recognized if that distance is exceeded.
        // This allows you to disregard gestures where the user made contact and started manipulating one finger/touch and 
        // then placed a second finger on the screen. This second contact can have a maximum distance of 'MaximumTouchesDistance'.
        float MaximumTouchesDistance { get; set; }
    }

    // Recognizes pinch gestures for zooming.
    // Other commonly known as the pinch-zoom gesture.
    public interface IPinchGestureRecognizer : IGestureRecognizer
    {
        // The scale ratio of a pinch gesture.
        float Scale { get; }

        // The velocity of a pinch gesture.
        float Velocity { get; }

        // The angle of the pinch gesture.
        float Angle { get; }
    }

    public interface IMvcView
    {
        // Properties
        bool Enabled { get; set; }

        // Functions
        void UpdateView();
    }

    public interface IMvcView<TMvcModel> : IMvcView
    {
        // Properties
        TMvcModel Model { get; }
    }

    public interface IMvcViewController<TMvcView>
    {
        // Properties
        TMvcView View { get; }
    }

    public interface INamedContext
    {
        string Name { get; }
    }

    // Marker base of every service manager the application registers.
    public interface IServiceManager
    {
    }

    // The handle of a pushed state: completes when the state has been pushed.
    public interface IAppStateHandle : IAsyncOperation
    {
    }

    public interface IAsyncOperationControllable : IAsyncOperation, IAsyncOperationController
    {
    }

    // The view of a state: the behaviour in the state's scene that the state controls.
    public interface IAppView
    {
    }

    public interface IAppViewController
    {
        IAppView View { get; }
    }

    public interface IPopupController : IDisposable
    {
        // Events
        event EventHandler<PopupEventArgs> PopupClosed;

        // Properties
        IPopupWaitHandle WaitOp { get; }
        PopupTypeId PopupType { get; }
        PopupMessageTypeId MessageType { get; }
        string Text { get; }
        string TitleText { get; }

        // Functions
        void Close();
    }

    public interface IPopupWaitHandle : IAsyncWaitHandle
    {
        // Properties
        PopupCommandId Result { get; }
    }

    #endregion

    public interface IDependencyResolver
    {
        T Resolve<T>() where T : class;
        object Resolve(Type resolveType);
    }

    public interface IDependencyContainer : IDependencyResolver
    {
        void Register(Type ifaceType, Type implType, bool asSingleton = true);
        void Register<T, TImpl>(bool asSingleton = true) where T : class where TImpl : class, T;
        void Register(Type type, object instance);
        void Register<T>(T instance) where T : class;
    }

    public interface IDataFolder
    {
        string ReadText(string filePath);
        byte[] ReadBytes(string filePath);
        System.Xml.XmlDocument ReadXml(string filePath);
        object ReadObject(string filePath, Type objectType);
        T Read<T>(string filePath) where T : class;
        bool FileExists(string filePath);
    }

    public interface IMutableFolder : IDataFolder
    {
        void WriteText(string filePath, string text);
        /// <summary>
        /// The mutable folder extends the read-only contract; the read-only folders in FolderId are
        /// obtained through GetFolder only.
        /// </summary>
        void WriteBytes(string filePath, byte[] binaryData);
        void WriteXml(string filePath, System.Xml.XmlDocument xmlDocument);
    
        void CreateFolder(string path);
        bool FolderExists(string path);
    }

    public interface IFileSystem : IServiceManager, INamedContext
    {
        IDataFolder GetFolder(FolderId folderId);
        IMutableFolder GetMutableFolder(FolderId folderId);
    }

    public interface IAudioSource
    {
        bool Loop { get; set; }
        float Phase { get; set; }
        float Volume { get; set; }
        void Play();
        void Stop();
        void Pause();
    }

    public interface IAudioManager : IServiceManager, INamedContext
    {
        // Events
        event EventHandler MusicSettingsChanged;
        event EventHandler SoundSettingsChanged;

        // Properties
        float MusicVolume { get; set; }
        bool MusicOn { get; set; }
        float SoundVolume { get; set; }
        bool SoundOn { get; set; }
    }

    public interface IAppStateManager : INamedContext
    {
        // Events
        event EventHandler<StateManagerEventArgs> StatePushed;
        event EventHandler<StateManagerEventArgs> StatePopped;

        // Properties
        IAppStateStack States { get; }
        IAppState ActiveState { get; }

        // Functions
        IAppStateHandle PushState<T>(StateArgs args = null) where T : class, IAppState;
        /// <summary>
        /// Push keeps the current state on the stack, presented according to its
        /// PresentationModeId; SetState replaces it without returning a handle.
        /// </summary>
        IAppStateHandle PushState(Type stateType, StateArgs args = null);

        void SetState<T>(StateArgs args = null) where T : class, IAppState;
        void SetState(Type stateType, StateArgs args = null);

        void PopAll();
    }

    /// <summary>
    /// Index order of states matches StackIndex; Peek gives the top state.
    /// </summary>
    public interface IAppStateStack : System.Collections.Generic.IReadOnlyList<IAppState>
    {
        IAppState Peek();
    }

    public interface IAppStateSwitcher
    {
        IAppStateHandle PushState<T>(StateArgs args = null) where T : class, IAppState;
        IAppStateHandle PushState(Type stateType, StateArgs args = null);

        void SetState<T>(StateArgs args = null) where T : class, IAppState;
        void SetState(Type stateType, StateArgs args = null);

        void PopState();
    }

    public interface IAppState : INamedContext
    {
        // Properties
        int StackIndex { get; }
        bool IsActive { get; }
        StatePresentationModeId PresentationMode { get; }
    }

    public interface ILocalizationManager : ITextProvider
    {
        // Properties
        System.Globalization.CultureInfo Culture { get; set; }

        // Functions
        void Reload();
        void Clear();
    }

    public interface IConsole
    {
        // Properties
        int MaxMessageLength { get; set; }

        // Functions
        void Log(string format, params object[] args);
        void Log(INamedContext context, string format, params object[] args);
        void LogWarning(string format, params object[] args);
        void LogWarning(INamedContext context, string format, params object[] args);
        void LogError(string format, params object[] args);
        void LogError(INamedContext context, string format, params object[] args);
        void LogException(Exception e);
        void LogException(INamedContext context, Exception e);
        void LogDebug(string format, params object[] args);
    }

    public interface IAppTools
    {
        IPopupController MessageBox(string message, string title = null, PopupMessageTypeId messageType = PopupMessageTypeId.Default);
        IPopupController ConfirmationBox(string message, string title = null, PopupMessageTypeId messageType = PopupMessageTypeId.Default);
        IPopupController WaitBox(string message);
        IPopupController Notification(string text, PopupMessageTypeId messageType = PopupMessageTypeId.Default);
    }

    public interface IGestureInfo : IEnumerable<GestureTouchPosition>
    {
        // Properties
        GestureTouchPosition CenterPoint { get; }
        GesturePhaseId Phase { get; }
        GestureInputSourceId InputSource { get; }
        float TimeSinceStarted { get; }
        bool IsContinuous { get; }
        int TouchCount { get; }

        // Functions
        GestureTouchPosition GetTouch(int touchId);
    }

    /// <summary>
    /// Finite-state counterpart of the app states: there is no stack and no push, only replacement.
    /// </summary>
    public interface IFsmState : INamedContext
    {
        // Properties
        bool IsActive { get; }
    }

    public interface IFsmStateSwitcher
    {
        void SetState<T>(StateArgs args = null) where T : class, IFsmState;
        void SetState(Type stateType, StateArgs args = null);
    }

    /// <summary>
    /// Stack-based state with an index, as in IAppState, driven by IPdaStateSwitcher.
    /// </summary>
    public interface IPdaState : INamedContext
    {
        // Properties
        int StackIndex { get; }
        bool IsActive { get; }
    }

    public interface IPdaStateSwitcher
    {
        void PushState<T>(StateArgs args = null) where T : class, IPdaState;
        void PushState(Type stateType, StateArgs args = null);

        void SetState<T>(StateArgs args = null) where T : class, IPdaState;
        void SetState(Type stateType, StateArgs args = null);

        void PopState();
        void PopAll();
    }
}
