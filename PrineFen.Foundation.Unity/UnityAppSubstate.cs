/*
 * A state nested inside a UnityAppViewController. It shares the parent's content manager and main
 * camera, and gets its own input manager on a child of the parent's input root. Popping destroys
 * that input object, and enabling toggles it.
 */
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	/// <summary>A UnityAppState that can be added to other UnityAppStates.</summary>
	public class UnityAppSubstate : UnityAppState
	{
		public sealed override StatePresentationModeId PresentationMode{get { return StatePresentationModeId.Default; }}

		/// <summary>
		/// For example, parent "Game" and base name "Hud" give "Game.Hud".
		/// </summary>
		public override string Name{get { return _parentState.Name + '.' + base.Name; }}
		private UnityAppViewController _parentState;

		internal void Initialize(int stackIndex, UnityAppViewController parentState)
		{
			// Must be set first, because Name on the next line reads the parent.
			_parentState = parentState;
			var appStateInputManager = UnityExtensions.CreateChild(parentState.InputManagerInternal.Root, Name).AddComponent<UnityAppStateInputManager>();
			appStateInputManager.Initialize(AppTools.InputManager, this);
			Initialize(parentState.ContentManagerInternal, appStateInputManager, parentState.MainCameraInternal, stackIndex);
		}

		protected override void OnPop()
		{
			Destroy(InputManager.Root);
		}

		internal override void SetEnabled(bool enabled)
		{
			base.SetEnabled(enabled);
			InputManager.Root.SetActive(enabled);
		}

		protected IAppState ParentState { get { return _parentState; } }
	}
}
