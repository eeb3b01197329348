/*
 * Provides a screen fade for switching view controllers and a wrapper around a Unity scene.
 * Execute builds an overlay canvas and raises its opacity over FadeTime seconds. It swaps which
 * controller's content is enabled while the overlay is opaque, lowers the opacity again and
 * destroys the overlay. Update copies the current fade factor into the overlay's alpha each frame.
 * UnityAppScene answers queries from a scene handle, returns empty values once the handle is
 * invalid, and passes activation and unloading to its scene manager.
 */
namespace PrineFen.Foundation.Unity
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	using UnityEngine;
	using UnityEngine.SceneManagement;

	using Object = UnityEngine.Object;

	internal class UnityAppFadeTransition : MonoBehaviour, IUnityAppFadeTransition
	{
		[SerializeField]
		private float _fadeTime = 1.0f;
		[SerializeField]
		private UnityEngine.Color _fadeColor = UnityEngine.Color.black;

		/// <summary>
		/// Overlay alpha from 0 (transparent) to 1 (opaque), written by Execute and applied in
		/// Update.
		/// </summary>
		private float _fadeFactor = 0.0f;
		private GameObject _fadePlaneRootGo;
		private UnityEngine.UI.Image _fadeImage;

		private void Update()
		{
			if (_fadeImage != null)
			{
				_fadeImage.color = new UnityEngine.Color(_fadeColor.r, _fadeColor.g, _fadeColor.b, _fadeFactor);
			}
		}

		public float FadeTime
		{
			get { return _fadeTime; }
			// Only values set through this property are clamped to 0.1 to 10 seconds.
			set { _fadeTime = Mathf.Clamp(value, 0.1f, 10.0f); }
		}

		public UnityEngine.Color FadeColor
		{
			get { return _fadeColor; }
			set { _fadeColor = value; }
		}

		public bool IsActive
		{
			// True from InitFadePlane until ReleaseFadePlane, that is, while Execute runs.
			get { return _fadePlaneRootGo != null; }
		}

		public IEnumerator Execute(UnityAppViewController stateFrom, UnityAppViewController stateTo)
		{
			// Init fade-plane.
			InitFadePlane();

			// Fade out.
			stateTo.ContentManagerInternal.Enabled = false;
			// Example: with a FadeTime of 1 and 0.25 s frames, the factor goes 0, 0.25, 0.5, 0.75,
			// then is set to exactly 1 after the loop.
			for (float t = 0; t < _fadeTime; t += Time.deltaTime)
			{
				_fadeFactor = t / _fadeTime;
				yield return null;
			}

			_fadeFactor = 1.0f;
			// The extra frame lets Update draw the fully opaque overlay before the content is
			// swapped.
			yield return null;

			// Hide/Show scenes.
			stateFrom.ContentManagerInternal.Enabled = false;
			stateTo.ContentManagerInternal.Enabled = true;
			stateTo.gameObject.SetActive(true);

			// Fade-in.
			for (float t = 0; t < _fadeTime; t += Time.deltaTime)
			{
				_fadeFactor = 1.0f - (t / _fadeTime);
				yield return null;
			}

			_fadeFactor = 0.0f;
			yield return null;

			// Release fade-plane.
			ReleaseFadePlane();
		}

		private void InitFadePlane()
		{
			// The canvas sits under this object in screen-space overlay mode; full anchors with
			// zero offsets stretch the image over the whole canvas.
			GameObject fadePanelRootGo = new GameObject("_FadePlane", typeof(Canvas));
			GameObject backPanelGo = new GameObject("Panel", typeof(CanvasRenderer), typeof(UnityEngine.UI.Image));

			var fadeCanvas = fadePanelRootGo.GetComponent<Canvas>();
			var fadeImage = backPanelGo.GetComponent<UnityEngine.UI.Image>();

			fadePanelRootGo.transform.SetParent(gameObject.transform, false);
			backPanelGo.transform.SetParent(fadePanelRootGo.transform, false);

			fadeCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
			fadeImage.rectTransform.pivot = new Vector2(0.5f, 0.5f);
			fadeImage.rectTransform.anchorMin = new Vector2(0.0f, 0.0f);
			fadeImage.rectTransform.anchorMax = new Vector2(1.0f, 1.0f);
			fadeImage.rectTransform.offsetMin = Vector2.zero;
			fadeImage.rectTransform.offsetMax = Vector2.zero;

			_fadeImage = backPanelGo.GetComponent<UnityEngine.UI.Image>();
			_fadePlaneRootGo = fadePanelRootGo;
		}

		private void ReleaseFadePlane()
		{
			if (_fadePlaneRootGo)
			{
				Object.Destroy(_fadePlaneRootGo);
				_fadePlaneRootGo = null;
			}
		}
	}

	internal class UnityAppScene : IUnityScene
	{
		private readonly UnityAppSceneManager _sceneManager;
		private readonly UnityEngine.SceneManagement.Scene _scene;

		public UnityAppScene(UnityAppSceneManager sceneManager, UnityEngine.SceneManagement.Scene sceneInfo)
		{
			_sceneManager = sceneManager;
			_scene = sceneInfo;
		}

		/// <summary>
		/// Checks only the root objects themselves. If none carries a UnityAppView, one is added to
		/// the first root, so null is returned only for a null or empty array.
		/// </summary>
		public static UnityAppView GetBehaviour(GameObject[] sceneContent)
		{
			if (sceneContent == null || sceneContent.Length == 0)
			{
				return null;
			}

			UnityAppView view = null;
			foreach (var content in sceneContent)
			{
				view = content.GetComponent<UnityAppView>();
				if (view != null)
				{
					break;
				}
			}
			
			// If we have no behaviour registered, then we'll just register ours.
			if (view == null)
			{
				view = sceneContent[0].AddComponent<UnityAppView>();
			}

			return view;
		}

		public static void SetOwner(GameObject[] sceneContent, object owner)
		{
			var view = GetBehaviour(sceneContent);
			if (view != null)
			{
				view.Owner = owner;
			}
		}

		#region IUnityScene Implementation

		/// <summary>
		/// Unlike SetOwner, this never adds a view; it returns null when no root carries one.
		/// </summary>
		public object Owner
		{
			get
			{
				if (_scene.IsValid() == true)
				{
					var objs = _scene.GetRootGameObjects();
					foreach (var obj in objs)
					{
						UnityAppView view = obj.GetComponent<UnityAppView>();
						if (view != null)
						{
							return view.Owner;
						}
					}
				}

				return null;
			}
		}

		public string Path
		{
			get
			{
				if (_scene.IsValid() == true)
				{
					return _scene.path;
				}

				return string.Empty;
			}
		}

		public int BuildIndex
		{
			get
			{
				if (_scene.IsValid() == true)
				{
					return _scene.buildIndex;
				}

				return -1;
			}
		}

		public bool IsActive
		{
			get { return _scene.IsValid() && SceneManager.GetActiveScene() == _scene; }
		}

		public bool IsLoaded
		{
			get
			{
				if (_scene.IsValid() == true)
				{
					return _scene.isLoaded;
				}

				return false;
			}
		}

		public GameObject[] Content
		{
			get
			{
				if (_scene.IsValid() == true)
				{
					return _scene.GetRootGameObjects();
				}

				return null;
			}
		}

		public bool SetActive()
		{
			return _scene.IsValid() && _sceneManager.SetActiveScene(_scene);
		}

		public bool Unload()
		{
			return _scene.IsValid() && _sceneManager.UnloadScene(_scene);
		}

		/// <summary>
		/// Searches only the root objects; GetComponentRecursive also searches their children, one
		/// root at a time.
		/// </summary>
		public T GetComponent<T>() where T : class
		{
			if (_scene.IsValid() == true)
			{
				var objs = _scene.GetRootGameObjects();
				foreach (var obj in objs)
				{
					T comp = obj.GetComponent<T>();
					if (comp != null)
					{
						return comp;
					}
				}
			}

			return default(T);
		}

		public T GetComponentRecursive<T>(bool includeInactive) where T : class
		{
			if (_scene.IsValid() == true)
			{
				var objs = _scene.GetRootGameObjects();
				foreach (var obj in objs)
				{
					T comp = obj.GetComponentInChildren<T>(includeInactive);
					if (comp != null)
					{
						return comp;
					}
				}
			}

			return default(T);
		}

		public string Name
		{
			get
			{
				return _scene.name;
			}
		}

		#endregion
	}
}
