using System;

namespace PrineFen.Foundation.Unity
{
	/// <summary>Represents a popup in Unity applications.</summary>
	public abstract class UnityPopupState : UnityAppViewController
	{
		private UnityPopupController _controller;
		private PopupCommandId _commandId;

		/// <summary>Gets the popup controller.</summary>
		public IPopupController Controller { get { return _controller; } }

		/// <summary>Stores the command and exits the state.</summary>
		public void Exit(PopupCommandId commandId)
		{
			// Stored before popping because OnPop passes it to the controller.
			_commandId = commandId;
			StateManager.PopState();
		}

		public override StatePresentationModeId PresentationMode { get { return StatePresentationModeId.Popup; } }

		protected override void OnPush(StateArgs args)
		{
			base.OnPush(args);
			// Null or any other argument type throws after base.OnPush has already run.
			if (args is UnityPopupControllerArgs)
			{
				// initialize
				_controller = (args as UnityPopupControllerArgs).PopupController;
				_controller.ParentState = this;
			}
			else
				throw new ArgumentException("UnityPopupControllerArgs expected", "args");
		}

		protected override void OnPop()
		{
			if (_controller != null)
			{
				_controller.OnClose(_commandId);
				// Cleared so that a later pop does not call OnClose again.
				_controller = null;
			}
			// Content is cleared only after the controller has been notified.
			base.OnPop();
		}

		/// <summary> It is possible to create multiple popup state objects; only single popup window can be shown at any time, however.</summary>
		public override UnityAppStateFlags GetFlags()
		{
			return UnityAppStateFlags.EnableMultipleInstances;
		}
	}
}
