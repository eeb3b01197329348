/*
 * An abstract base for top-level states that own content. Initialize creates "Content" and "Input"
 * children holding a content manager and an input manager, and passes them to the base setup.
 * LoadContent starts a load for each scene named by GetSceneNames and processes the results in
 * request order. Each loaded scene goes to the content manager, which calls AddContentGo for its
 * root objects to pick the main camera. The level scene is made active in default presentation
 * mode, and camera depths are then banded by stack index. Substates and a per-state dependency
 * container are created lazily. UnityAppStateContentManager tracks directly parented objects and
 * added scenes, and unloads the scenes it owns on Clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	/// <summary>Represents a view controller layered on Unity</summary>
	public abstract class UnityAppViewController : UnityAppState, IAppViewController
	{
		private IDependencyContainer _stateDependencyContainer;
		private UnityAppSubstateManager _substateManager;
		internal const string ContentRootName = "Content";
		internal const string InputRootName = "Input";
		internal const string SubstateRootName = "Substates";

		internal void Initialize(int stackIndex)
		{
			var appStateContentManager = UnityExtensions.CreateChild(gameObject, ContentRootName).AddComponent<UnityAppStateContentManager>();
			appStateContentManager.Initialize(AppTools.SceneManager, this);
			var appStateInputManager = UnityExtensions.CreateChild(gameObject, InputRootName).AddComponent<UnityAppStateInputManager>();
			appStateInputManager.Initialize(AppTools.InputManager, this);
			// No main camera is passed yet; SetupCamera assigns the first camera tagged MainCamera
			// once content arrives.
			Initialize(appStateContentManager, appStateInputManager, null, stackIndex);
		}

		internal void AddContentGo(GameObject go)
		{
			var contentIndex = ContentManager.Root.transform.childCount;
			// The true argument includes inactive cameras.
			var cameras = go.GetComponentsInChildren<Camera>(true);
			foreach (var camera in cameras)
				SetupCamera(camera, contentIndex);
			// UI input on new content follows whether this state's input is currently enabled.
			UnityUtility.EnableUiInput(go, InputManager.Enabled);
			OnAddContent(go);
		}

		internal override IEnumerator PushSubstates(PdaStackOperationId op)
		{
			return null;
		}

		internal override IEnumerator PopSubstates(PdaStackOperationId op)
		{
			// Null when no substate manager was ever created or it holds no states; otherwise it
			// pops them all with animation.
			return _substateManager == null || _substateManager.States.Count <= 0 ? null : _substateManager.PopAllAnimated(op);
		}

		internal override void SetEnabled(bool enabled)
		{
			base.SetEnabled(enabled);
			ContentManager.Enabled = enabled;
		}

		protected override void OnActivate(bool firstActivate)
		{
			// The first activation is skipped because LoadContent already activated the level
			// scene; popup-mode states never change the active scene here.
			if (!firstActivate && PresentationMode == StatePresentationModeId.Default)
				AppTools.SceneManager.SetActiveScene(GetLevelName());
			if (_substateManager != null)
				_substateManager.enabled = true;
		}

		protected override void OnDeactivate()
		{
			if (_substateManager != null)
				_substateManager.enabled = false;
		}

		protected override void OnPop()
		{
			ContentManager.Clear();
		}

		protected override IEnumerator LoadContent()
		{
			// Every load is started before the first one is awaited, and results are then handled
			// in the order requested.
			var sceneNames = GetSceneNames();
			if (sceneNames != null)
			{
				var ops = new List<IAsyncOperation<IUnityScene>>(sceneNames.Length);
				foreach (var sceneName in sceneNames)
				{
					// Null or empty names are logged and skipped, so ops can end up shorter than
					// sceneNames.
					if (string.IsNullOrEmpty(sceneName))
						AppTools.Console.LogWarning(this, "Invalid scene name specified for loading; skipping..");
					else
						ops.Add(AppTools.SceneManager.LoadScene(sceneName, this));
				}
				foreach (var sceneOp in ops)
				{
					yield return sceneOp.WaitHandle;
					if (sceneOp.IsCompletedSuccessfully)
					{
						// An exception from content setup or the hooks is logged and reported
						// through OnSceneLoadFailed, and the loop goes on with the next scene.
						try
						{
							ContentManager.Add(sceneOp.Result);
							OnSceneLoaded(sceneOp.Result);
							if (sceneOp.Name == GetLevelName())
								OnLevelRootLoaded(sceneOp.Result);
						}
						catch (Exception e)
						{
							AppTools.Console.LogError(this, string.Format("Failed to load/initialize scene '{0}': {1}", sceneOp.Name, e.Message));
							AppTools.Console.LogException(this, e);
							OnSceneLoadFailed(sceneOp.Name, e.Message);
						}
					}
					else
						AppTools.Console.LogWarning(this, "Failed to load scene '{0}': {1}", sceneOp.Name, sceneOp.StatusText);
				}
				foreach (var sceneOp in ops)
				{
					// Only the first op named like the level is considered, and the loop stops
					// there even when that load failed.
					if (PresentationMode == StatePresentationModeId.Default && sceneOp.Name == GetLevelName())
					{
						if (sceneOp.IsCompletedSuccessfully && sceneOp.Result != null)
							sceneOp.Result.SetActive();
						break;
					}
				}
				// Runs after every scene has been handled, whether or not any succeeded; it is
				// skipped entirely when GetSceneNames returns null.
				OnLevelLoaded();
			}
			// Runs even when there were no scenes, so directly added objects are banded too.
			SetupCameraDepth();
		}

		public IAppView View
		{
			get { return ContentManager.GetComponent<IAppView>(); }
		}

		/// <summary>
		/// Each state gets a band of ten depth values from its stack index. For StackIndex 2, a
		/// negative-depth camera on the UI layer gets 29, another negative one gets 20, and depth 3
		/// becomes 23. Depth 0 takes the else branch and becomes 20.
		/// </summary>
		private void SetupCameraDepth()
		{
			foreach (var go in ContentManager.Content)
			{
				var cameras = go.GetComponentsInChildren<Camera>();
				foreach (var camera in cameras)
				{
					if (camera.depth < 0)
					{
						if (camera.gameObject.layer == LayerMask.NameToLayer("UI"))
							camera.depth = StackIndex*10 + 9;
						else
							camera.depth = StackIndex*10;
					}
					else
						camera.depth += StackIndex*10;
				}
			}
		}

		private void SetupCamera(Camera camera, int contentIndex)
		{
			// A depth-only clear keeps the color buffer, so the states below stay visible behind
			// popups.
			if (PresentationMode != StatePresentationModeId.Default)
				camera.clearFlags = CameraClearFlags.Depth;
			// Only the first MainCamera-tagged camera is taken; later ones are left alone.
			if (camera.tag == "MainCamera" && MainCamera == null)
			{
				SetMainCamera(camera);
				OnInitMainCamera(camera);
			}
		}

		protected IDependencyContainer DependencyContainer
		{
			get
			{
				// Created on first access and cached as a component on this state's object.
				if (_stateDependencyContainer == null)
					_stateDependencyContainer = UnityAppRoot.CreateDependencyContainer(gameObject);
				return _stateDependencyContainer;
			}
		}

		protected IAppStateManager SubstateManager
		{
			get
			{
				// Created on first access under a "Substates" child and enabled only while the
				// state is active; OnActivate and OnDeactivate keep it in step afterwards.
				if (_substateManager == null)
				{
					var substateRoot = UnityExtensions.CreateChild(gameObject, SubstateRootName);
					_substateManager = substateRoot.AddComponent<UnityAppSubstateManager>();
					_substateManager.enabled = IsActive;
					_substateManager.Initialize(this);
				}
				return _substateManager;
			}
		}

		public virtual Vector3 GetLevelSize()
		{
			return Vector3.zero;
		}

		protected virtual string GetLevelName()
		{
			return Name;
		}

		protected virtual string[] GetSceneNames()
		{
			// By default this is one scene named by GetLevelName, which is Name; an empty name
			// yields null and LoadContent loads nothing.
			var sceneName = GetLevelName();
			if (string.IsNullOrEmpty(sceneName))
				return null;
			return new[] {sceneName};
		}

		protected virtual void OnAddContent(GameObject go) { }

		protected virtual void OnInitMainCamera(Camera mainCamera) { }

		protected virtual void OnLevelRootLoaded(IUnityScene scene) { }

		protected virtual void OnSceneLoaded(IUnityScene scene) { }

		protected virtual void OnLevelLoaded() { }

		protected virtual void OnSceneLoadFailed(string sceneName, string error) { }
	}

	internal sealed class UnityAppStateContentManager : MonoBehaviour, IUnityAppStateContentManager
	{
		/// <summary>
		/// Keyed by scene name, so a second scene with the same name is never added.
		/// </summary>
		private readonly Dictionary<string, IUnityScene> _scenes = new Dictionary<string, IUnityScene>();
		private IUnitySceneManager _sceneManager;
		private UnityAppViewController _parentState;

		internal void Initialize(IUnitySceneManager sceneManager, UnityAppViewController parentState)
		{
			_sceneManager = sceneManager;
			_parentState = parentState;
		}

		public bool Enabled
		{
			get { return gameObject.activeSelf; }
			set
			{
				// Scene content is not under this object, so it is toggled on its own before this
				// object.
				foreach (var scene in _scenes.Values)
					foreach (var content in scene.Content)
						content.SetActive(value);
				gameObject.SetActive(value);
			}
		}

		public GameObject Root { get { return gameObject; } }

		public GameObject[] Content
		{
			get
			{
				// Direct children come first, then each scene's root objects in dictionary order.
				var list = new List<GameObject>(transform.childCount + _scenes.Count);
				for (var i = 0; i < transform.childCount; i++)
					list.Add(transform.GetChild(i).gameObject);
				foreach (var scene in _scenes.Values)
					foreach (var content in scene.Content)
						list.Add(content);
				return list.ToArray();
			}
		}

		public IUnityScene[] Scenes
		{
			get
			{
				var list = new List<IUnityScene>(_scenes.Count);
				foreach (var scene in _scenes.Values)
					list.Add(scene);
				return list.ToArray();
			}
		}

		public void Add(IUnityScene scene)
		{
			if (scene == null)
				throw new ArgumentNullException("scene");
			if (!scene.IsLoaded)
				throw new InvalidOperationException(string.Format("Cannot add scene that is not loaded ('{0}')", scene.Name));
			// A scene whose name is already known is ignored: it is neither set up again nor
			// passed to AddContentGo.
			if (!_scenes.ContainsKey(scene.Name))
			{
				// Ownership and placement are settled before the objects reach AddContentGo.
				SetupScene(scene);
				_scenes.Add(scene.Name, scene);
				foreach (var go in scene.Content)
					_parentState.AddContentGo(go);
			}
		}

		public void Add(GameObject go)
		{
			if (go == null)
				throw new ArgumentNullException("go");
			// Passing false keeps the local values, which are then reset so the object sits at
			// this root's origin.
			go.transform.SetParent(transform, false);
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			_parentState.AddContentGo(go);
		}

		public bool Remove(IUnityScene scene)
		{
			if (scene != null)
			{
				// Only scenes owned by this state are unloaded, but the entry is dropped either
				// way; the result tells whether the name was tracked.
				if (scene.Owner == _parentState)
					scene.Unload();
				return _scenes.Remove(scene.Name);
			}
			return false;
		}

		public bool Remove(GameObject go)
		{
			if (go != null)
			{
				// Only direct children of the content root can be removed this way.
				for (var i = 0; i < transform.childCount; i++)
				{
					if (transform.GetChild(i).gameObject == go)
					{
						Destroy(go);
						return true;
					}
				}
			}
			return false;
		}

		public bool Clear()
		{
			// False if any owned scene fails to unload; scenes owned by another state are left
			// loaded. Every scene is forgotten here either way.
			var result = true;
			// Unity delays Destroy until the end of the frame, so childCount stays stable during
			// this loop.
			for (var i = 0; i < transform.childCount; i++)
				Destroy(transform.GetChild(i).gameObject);
			foreach (var scene in _scenes.Values)
			{
				if (scene.Owner == _parentState)
					result &= scene.Unload();
			}
			_scenes.Clear();
			return result;
		}

		public bool Contains(IUnityScene scene)
		{
			return scene != null && _scenes.ContainsKey(scene.Name);
		}

		/// <summary>
		/// Direct children are searched before scenes, and the first match wins; returns null when
		/// nothing matches.
		/// </summary>
		public T GetComponent<T>() where T : class
		{
			for (var i = 0; i < transform.childCount; i++)
			{
				var component = transform.GetChild(i).GetComponent<T>();
				if (component != null)
					return component;
			}
			foreach (var scene in _scenes.Values)
			{
				var component = scene.GetComponent<T>();
				if (component != null)
					return component;
			}
			return null;
		}

		/// <summary>
		/// Like GetComponent, but it also searches descendants, optionally including inactive ones.
		/// </summary>
		public T GetComponentRecursive<T>(bool includeInactive) where T : class
		{
			for (var i = 0; i < transform.childCount; i++)
			{
				var component = transform.GetChild(i).GetComponentInChildren<T>(includeInactive);
				if (component != null)
					return component;
			}
			foreach (var scene in _scenes.Values)
			{
				var component = scene.GetComponentRecursive<T>(includeInactive);
				if (component != null)
					return component;
			}

			return null;
		}

		private void SetupScene(IUnityScene scene)
		{
			var gos = scene.Content;
			// Without a scene behaviour nothing is claimed, moved or initialized.
			var behaviour = UnityAppScene.GetBehaviour(gos);
			if (behaviour != null)
			{
				// An unclaimed scene is taken by this state; a scene owned by another state is
				// added without being moved or initialized.
				if (behaviour.Owner == null)
					behaviour.Owner = _parentState;
				if (behaviour.Owner == _parentState)
				{
					foreach (var go in gos)
					{
						go.transform.position = _parentState.transform.position;
						go.transform.rotation = _parentState.transform.rotation;
					}
					behaviour.Initialize();
				}
			}
		}
	}
}
