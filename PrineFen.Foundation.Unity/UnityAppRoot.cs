/*
 * A single MonoBehaviour root builds and owns the app's services. In Awake it claims the static
 * instance slot and adds a dependency container bound to TinyIoC's current container. It then
 * builds the standard services under a "Services" child, the app-specific services under
 * "Services.<AppName>", and finally the state manager. Each standard service comes from a virtual
 * factory, is stored on one shared UnityAppServices component and is registered in the container.
 * Static members expose the container, the services and localized text to the rest of the
 * assembly. OnDestroy tears down the state manager's object and clears the statics, but only for
 * the live instance.
 */
using System;
using System.Diagnostics;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using TinyIoC;
using UnityEngine;
using TraceListener = System.Diagnostics.TraceListener;

namespace PrineFen.Foundation.Unity
{
	/// <summary>The main traffic controller; entry point for every app.</summary>
	public class UnityAppRoot : MonoBehaviour, INamedContext
	{
		/// <summary>
		/// Returned by Name for the INamedContext interface.
		/// </summary>
		private const string _defaultRootName = "AppRoot";
		/// <summary>
		/// Set by InitInstance and cleared by OnDestroy; IsCreated and RootDependencyResolver read
		/// it.
		/// </summary>
		private static UnityAppRoot _instance;
		/// <summary>
		/// Static so the static helpers below can reach the services; it is null before Awake and
		/// after OnDestroy.
		/// </summary>
		private static UnityAppServices _appTools;

		public static bool IsCreated { get { return _instance != null; } }

		/// <summary>
		/// Dereferences _instance, so read it only while IsCreated is true.
		/// </summary>
		internal static IDependencyResolver RootDependencyResolver { get { return _instance._dependencyContainer; } }

		/// <summary>
		/// Adds a fresh container component to go; view controllers use this for their per-state
		/// container.
		/// </summary>
		internal static IDependencyContainer CreateDependencyContainer(GameObject go)
		{
			return go.AddComponent<UnityIocContainer>();
		}

		internal static string GetLocalizedString(string stringId)
		{
			// With no services, for example before Awake or after OnDestroy, the id itself is
			// returned as the text.
			return _appTools != null ? _appTools.LocalizationManager.GetText(stringId) : stringId;
		}

		internal static IUnityAppStateContext GetAppStateContext() { return _appTools; }

		internal static IUnityAppViewContext GetAppViewContext() { return _appTools; }

		/// <summary>
		/// Assigned once in Awake before any service is registered; InitializeStdServices depends
		/// on it being set.
		/// </summary>
		protected IDependencyContainer _dependencyContainer
		{ get; private set; }

		protected IUnityAppStateContext AppTools { get { return _appTools; } }

		/// <summary>Gets the app name.</summary>
		public virtual string AppName { get { return "DefaultApp"; } }

		/// <summary>Creates a tracing listener to forward diagnostics to product's console.</summary>
		/// <param name="console">The console.</param>
		/// <returns>The trace listener.</returns>
		protected virtual TraceListener CreateTraceListener(IConsole console)
		{
			return new UnityTraceListener(console);
		}

		/// <summary>
		/// Writes to the shared services object, so call it only after Awake has created it.
		/// </summary>
		protected void InitPopups(Type messageBox, Type confirmationBox, Type waitBox)
		{
			_appTools.MessageBoxType = messageBox;
			_appTools.ConfirmationBoxType = confirmationBox;
			_appTools.WaitBoxType = waitBox;
		}

		/// <summary>
		/// Each Create* factory is called once from InitializeStdServices with the "Services"
		/// child; override one to substitute an implementation of that interface.
		/// </summary>
		protected virtual IConsole CreateConsole(GameObject serviceRoot)
		{
			return UnityUtility.CreateServiceManager<UnityConsole>(serviceRoot, true);
		}

		protected virtual IUserSettings CreateUserSettings(GameObject serviceRoot)
		{
			return UnityUtility.CreateServiceManager<UnityUserSettings>(serviceRoot, true);
		}

		protected virtual IFileSystem CreateFileSystem(GameObject serviceRoot)
		{
			return UnityUtility.CreateServiceManager<UnityFileSystem>(serviceRoot, true);
		}

		protected virtual ILocalizationManager CreateLocalizationManager(GameObject serviceRoot)
		{
			return UnityUtility.CreateServiceManager<UnityLocalizationManager>(serviceRoot, true);
		}

		protected virtual IInputManager CreateInputManager(GameObject serviceRoot)
		{
			return UnityUtility.CreateServiceManager<UnityInputManager>(serviceRoot, true);
		}

		protected virtual IUnityAudioManager CreateAudioManager(GameObject serviceRoot)
		{
			return UnityUtility.CreateServiceManager<UnityAudioManager>(serviceRoot, true);
		}

		protected virtual IUnityResourceManager CreateResourceManager(GameObject serviceRoot)
		{
			return UnityUtility.CreateServiceManager<UnityResourceManager>(serviceRoot, true);
		}

		protected virtual IUnitySceneManager CreateSceneManager(GameObject serviceRoot)
		{
			return UnityUtility.CreateServiceManager<UnityAppSceneManager>(serviceRoot, true);
		}

		protected virtual IThreadManager CreateThreadManager(GameObject serviceRoot)
		{
			return UnityUtility.CreateServiceManager<UnityThreadManager>(serviceRoot, true);
		}

		/// <summary>
		/// Hook called after every standard service is registered, so app services created here can
		/// resolve them; it receives its own "Services.&lt;AppName&gt;" child.
		/// </summary>
		protected virtual void InitializeAppServices(GameObject serviceRoot) { }

		#region MonoBehaviour

		public string Name{get { return _defaultRootName; }}

		protected virtual void Awake()
		{
			// Runs first, so a second root throws before it adds any component or service.
			InitInstance();
			// The container wraps TinyIoC's process-wide current container, so registrations made
			// here are visible through it.
			var diContainer = gameObject.AddComponent<UnityIocContainer>();
			diContainer.IocContainer = TinyIoCContainer.Current;
			_dependencyContainer = diContainer;
			GameObject serviceRoot;

			serviceRoot = UnityExtensions.CreateChild(gameObject, "Services");
			InitializeStdServices(serviceRoot);

			// Separate child from the standard services, e.g. AppName "DefaultApp" gives
			// "Services.DefaultApp".
			serviceRoot = UnityExtensions.CreateChild(gameObject, "Services." + AppName);
			InitializeAppServices(serviceRoot);

			// Created last, on the root object itself, so states can rely on every service being
			// registered.
			InitializeStateManager(gameObject);
		}

		protected virtual void Start() { }

		protected virtual void OnApplicationQuit() { }

		protected virtual void OnDestroy()
		{
			// A duplicate whose Awake threw owns nothing; the live root and its services stay.
			if (_instance != this)
				return;
			// make sure IAppStateManager gets destroyed as well to ensure that states have a chance to clean up
			if (_appTools != null)
			{
				// StateManager is typed as an interface; only a MonoBehaviour implementation has a
				// game object to destroy.
				var stateManager = _appTools.StateManager as MonoBehaviour;
				if (stateManager != null && stateManager.gameObject != null)
					Destroy(stateManager.gameObject);
			}
			// Clearing the statics lets a later root pass InitInstance, and IsCreated turns false.
			_instance = null;
			_appTools = null;
		}

		#endregion

		/// <summary>Ensures only one instance of this class can be created in an application.</summary>
		private void InitInstance()
		{
			// The exception leaves Awake early; OnDestroy's identity check then keeps the
			// duplicate from clearing the live root's state.
			if (_instance != null)
				throw new InvalidOperationException("Only one instance of AppRoot is allowed");
			_instance = this;
		}

		private void InitializeStdServices(GameObject serviceRoot)
		{
			// The services component exists before any factory runs, because every created service
			// is stored on it.
			_appTools = serviceRoot.AddComponent<UnityAppServices>();
			// The console is created and registered first so the startup lines below can be logged
			// at once.
			_appTools.Console = CreateConsole(serviceRoot);
			_appTools.Console.Log(this, "{0} v{1} ({2}) is being initialized", AppName, Application.version, Application.bundleIdentifier);
			_appTools.Console.Log(this, "Unity runtime: {0}, platform: {1}, system language: {2}", Application.unityVersion, Application.platform, Application.systemLanguage);
			_dependencyContainer.Register<IConsole>(_appTools.Console);
			_appTools.UserSettings = CreateUserSettings(serviceRoot);
			_dependencyContainer.Register<IUserSettings>(_appTools.UserSettings);
			_appTools.FileSystem = CreateFileSystem(serviceRoot);
			_dependencyContainer.Register<IFileSystem>(_appTools.FileSystem);
			_appTools.InputManager = CreateInputManager(serviceRoot);
			_dependencyContainer.Register<IInputManager>(_appTools.InputManager);
			_appTools.LocalizationManager = CreateLocalizationManager(serviceRoot);
			_dependencyContainer.Register<ILocalizationManager>(_appTools.LocalizationManager);
			// The localization manager is also registered as ITextProvider.
			_dependencyContainer.Register<ITextProvider>(_appTools.LocalizationManager);
			_appTools.AudioManager = CreateAudioManager(serviceRoot);
			_dependencyContainer.Register<IUnityAudioManager>(_appTools.AudioManager);
			// Registered under both audio interfaces.
			_dependencyContainer.Register<IAudioManager>(_appTools.AudioManager);
			_appTools.ResourceManager = CreateResourceManager(serviceRoot);
			_dependencyContainer.Register<IUnityResourceManager>(_appTools.ResourceManager);
			_appTools.SceneManager = CreateSceneManager(serviceRoot);
			_dependencyContainer.Register<IUnitySceneManager>(_appTools.SceneManager);
			_appTools.ThreadManager = CreateThreadManager(serviceRoot);
			_dependencyContainer.Register<IThreadManager>(_appTools.ThreadManager);
			// The whole services object is registered as IAppTools only after all its fields are
			// filled.
			_dependencyContainer.Register<IAppTools>(_appTools);
		}

		private void InitializeStateManager(GameObject serviceRoot)
		{
			// Awake passes the root game object here, not a services child.
			_appTools.StateManager = UnityUtility.CreateServiceManager<UnityAppViewControllerManager>(serviceRoot, true);
			_dependencyContainer.Register<IAppStateManager>(_appTools.StateManager);
		}
	}
}
