using System;
using System.Collections;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Base class for Unity AppStates, which are AppStates that
    /// are Unity MonoBehaviours.
    /// </summary>
    public abstract class UnityAppState : MonoBehaviour, IAppState, INamedContext
    {
        IAppStateSwitcher _stateManager;
        IUnityAppStateContentManager _contentManager;
        IUnityAppStateInputManager _inputManager;
        
        [SerializeField]
        [ReadOnlyField("Main Camera")]
        Camera _mainCamera = null;

        [SerializeField]
        [ReadOnlyField]
        int _stackIndex;

        [SerializeField]
        [ReadOnlyField]
        bool _active = false;

        /// <summary>
        /// Not serialized; it only records whether OnActivate has ever run, so that firstActivate
        /// is correct.
        /// </summary>
        bool _isActivated = false;

        #region "Internal" Properties and methods
        /// <summary>
        /// The main camera for this AppState.
        /// </summary>
        internal Camera MainCameraInternal
        {
            get { return _mainCamera; }
        }

        /// <summary>
        /// The AppState's content manager.
        /// </summary>
        internal IUnityAppStateContentManager ContentManagerInternal
        {
            get { return _contentManager; }
        }

        /// <summary>
        /// The AppState's input manager.
        /// </summary>
        internal IUnityAppStateInputManager InputManagerInternal
        {
            get { return _inputManager; }
        }

        /// <summary>
        /// Asynchronous operation handle that's associated with this app state;
        /// typically used for content loading.
        /// </summary>
        internal IAsyncOperationController Handle { get; set; }

        /// <summary>
        /// Initializes the AppState for use during its lifetime. This is called by the app state controller
        /// immediately after instantiating the app state.
        /// </summary>
        internal void Initialize(IUnityAppStateContentManager contentManager, IUnityAppStateInputManager inputManager, Camera camera, int stackIndex)
        {
            // The name is built from the stack index and the virtual Name, for example index 2 and
            // Name "MenuState" give "2_MenuState". Overrides of Name are read here, before
            // OnInitialize runs, so they must not depend on state set up there.
            gameObject.name = string.Format("{0}_{1}", stackIndex, Name);
            _stateManager = new UnityAppStateManagerProxy(this);
            _stackIndex = stackIndex;
            _mainCamera = camera;
            _contentManager = contentManager;
            _inputManager = inputManager;
            // Runs last so that overrides can already use ContentManager, InputManager, MainCamera
            // and StateManager.
            OnInitialize();
        }

        /// <summary>
        /// Request that this AppState exits.
        /// </summary>
        internal void Exit()
        {
            // Needs Initialize to have run, because _stateManager is only created there.
            _stateManager.PopState();
        }

        /// <summary>
        /// Sets the app state's main camera, which is typically
        /// the camera that renders the majority of the screen.
        /// </summary>
        /// <param name="mainCamera">The new main camera.</param>
        internal void SetMainCamera(Camera mainCamera)
        {
            _mainCamera = mainCamera;
        }

        internal void Push(StateArgs args)
        {
            OnPush(args);
        }

        internal void Pop()
        {
            // Flags are tested bitwise, so ForceUnloadUnusedAssets applies even when combined with
            // other flags. The unload runs before OnPop, and its result is not waited on.
            if ((GetFlags() & UnityAppStateFlags.ForceUnloadUnusedAssets) != 0)
            {
                UnityEngine.Resources.UnloadUnusedAssets();
            }

            OnPop();
        }

        /// <summary>
        /// Activates the AppState and enables it/its components.
        /// </summary>
        internal void Activate()
        {
            // Repeated calls do nothing while the state is active. OnActivate gets true only on
            // the first activation, because _isActivated is set after the hook returns.
            if (!_active)
            {
                // Input is enabled before OnActivate runs, and Deactivate disables it only after
                // OnDeactivate, so both hooks run with input enabled. This throws if called before
                // Initialize, since the input manager is null until then.
                InputManager.Enabled = true;
                _active = true;
                OnActivate(!_isActivated);
                _isActivated = true;
            }
        }

        /// <summary>
        /// Deactivates the AppState and disables it/its components.
        /// </summary>
        internal void Deactivate()
        {
            if (_active)
            {
                OnDeactivate();
                _active = false;
                InputManager.Enabled = false;
            }
        }

        internal IEnumerator LoadContentInternal()
        {
            return LoadContent();
        }


        internal IEnumerator PlayPushAnimationInternal(PdaStackOperationId op)
        {
            return PlayPushAnimation(op);
        }


        internal IEnumerator PlayPopAnimationInternal(PdaStackOperationId op)
        {
            return PlayPopAnimation(op);
        }

        /// <summary>
        /// The default is null rather than an empty enumerator, so callers must treat null as
        /// nothing to run. The same applies to the other coroutine hooks.
        /// </summary>
        internal virtual IEnumerator PushSubstates(PdaStackOperationId op)
        {
            return null;
        }

        internal virtual IEnumerator PopSubstates(PdaStackOperationId op)
        {
            return null;
        }

        /// <summary>
        /// Toggles the whole GameObject, so its children and components follow.
        /// </summary>
        internal virtual void SetEnabled(bool enabled)
        {
            gameObject.SetActive(enabled);
        }
        #endregion

        #region "Protected" Properties and methods
        /// <summary>
        /// The MainCamera property.
        /// </summary>
        protected Camera MainCamera
        {
            get { return _mainCamera; }
        }

        /// <summary>
        /// The app's main IUnityAppStateContext.
        /// </summary>
        protected IUnityAppStateContext AppTools
        {
            // Looked up on every access rather than cached.
            get { return UnityAppRoot.GetAppStateContext(); }
        }

        /// <summary>
        /// Gets the AppState stack controller that this AppState
        /// is part of.
        /// </summary>
        protected IAppStateSwitcher StateManager
        {
            get { return _stateManager; }
        }

        /// <summary>
        /// Gets the AppState's content manager.
        /// </summary>
        protected IUnityAppStateContentManager ContentManager
        {
            get { return _contentManager; }
        }

        /// <summary>
        /// Gets the AppState's input manager.
        /// </summary>
        protected IUnityAppStateInputManager InputManager
        {
            get { return _inputManager; }
        }

        /// <summary>
        /// Resolves the service of a particular type,
        /// by looking at the transform parent hierarchy, and then
        /// from the root IDependencyResolver.
        /// </summary>
        protected T ResolveDependency<T>() where T : class
        {
            IDependencyContainer container;
            // Passing true also finds containers on inactive objects. The search starts at this
            // object itself, then goes up through its ancestors.
            container = transform.GetComponentInParent<IDependencyContainer>(true);
            // The root resolver is used only when no container is found. A container that is found
            // but cannot supply T does not fall back to the root.
            if (null != container)
            {
                return container.Resolve<T>();
            }

            return UnityAppRoot.RootDependencyResolver.Resolve<T>();
        }

        /// <summary>
        /// Called immediately after instantiation for internal
        /// initialization.
        /// </summary>
        protected virtual void OnInitialize()
        {
        }

        /// <summary>
        /// Called after this AppState has been pushed onto the stack
        /// and will be active.
        /// </summary>
        protected virtual void OnPush(StateArgs args)
        {
        }

        /// <summary>
        /// Called before this AppState has been popped off the stack
        /// and will be deactivated.
        /// </summary>
        protected virtual void OnPop()
        {
        }

        /// <summary>
        /// Called just after the AppState has been activated.
        /// </summary>
        /// <param name="firstActivate">True if this is the first activation.</param>
        protected virtual void OnActivate(bool firstActivate)
        {
        }

        /// <summary>
        /// Called before the AppState has been deactivated.
        /// </summary>
        protected virtual void OnDeactivate()
        {
        }

        /// <summary>
        /// Loads the AppState's content.
        /// </summary>
        protected virtual IEnumerator LoadContent()
        {
            return null;
        }

        protected virtual IEnumerator PlayPushAnimation(PdaStackOperationId op)
        {
            return null;
        }

        protected virtual IEnumerator PlayPopAnimation(PdaStackOperationId op)
        {
            return null;
        }

        #endregion

        #region IAppState Members
        /// <summary>
        /// Gets flags that provide additional configuration
        /// of the AppState during its lifetime.
        /// </summary>
        public virtual UnityAppStateFlags GetFlags()
        {
            return UnityAppStateFlags.Default;
        }

        /// <summary>
        /// True if the AppState is active.
        /// </summary>
        public bool IsActive
        {
            get { return _active; }
        }

        /// <summary>
        /// Index of the AppState on the AppState stack.
        /// </summary>
        public int StackIndex
        {
            get { return _stackIndex; }
        }

        /// <summary>
        /// Presentation mode. Determines whether previous AppStates are
        /// rendered.
        /// </summary>
        public virtual StatePresentationModeId PresentationMode
        {
            // By default, earlier states are not shown beneath this one.
            get { return StatePresentationModeId.ShowExclusive; }
        }
        #endregion

        #region INamedContext Members
        /// <summary>
        /// Gets the name of the AppState; by default, this
        /// is the name of its type.
        /// </summary>
        public virtual string Name
        {
            get { return GetType().Name; }
        }
        #endregion
    }
}
