/*
 * Holds one popup's text, title, type and outcome, and lets callers wait for it to close or react
 * when it does. OnClose records the chosen command, marks the popup completed and raises
 * PopupClosed. Close and Dispose ask the parent popup state to exit, then drop the link to it.
 */
namespace PrineFen.Foundation.Unity
{
	using System;
	using System.Threading;

	using UnityEngine;
	using UnityEngine.UI;

	using Object = UnityEngine.Object;
	using Text = UnityEngine.UI.Text;

	#region Classes

	internal class UnityPopupController : Disposable, IPopupController, IPopupWaitHandle
	{
		private string _text;
		private string _title;
		private PopupTypeId _type;
		private PopupMessageTypeId _messageType;
		private EventHandler<PopupEventArgs> _closeHandler;

		internal UnityPopupState ParentState { get; set; }

		/// <summary>
		/// One event-args instance is reused for every close notification; only its Command is
		/// updated before each raise.
		/// </summary>
		private PopupEventArgs _arg = new PopupEventArgs();

		internal UnityPopupController(PopupTypeId type, string text, string title, PopupMessageTypeId messageType)
		{
			_text = text;
			_title = title;
			_type = type;
			_messageType = messageType;
		}

		internal void OnClose(PopupCommandId cmd)
		{
			Result = cmd;
			IsCompleted = true;

			if (_closeHandler != null)
			{
				_arg.Command = cmd;
				_closeHandler(this, _arg);
			}
		}

		public event EventHandler<PopupEventArgs> PopupClosed
		{
			add { _closeHandler += value; }
			remove { _closeHandler -= value; }
		}

		public PopupMessageTypeId MessageType
		{
			get { return _messageType; }
		}

		/// <summary>
		/// On first access this creates a Unity WaitUntil that finishes once IsCompleted is true
		/// and stores it in WaitHandle for a coroutine to yield on. The property returns this
		/// controller, not the WaitUntil.
		/// </summary>
		public IPopupWaitHandle WaitOp
		{
			get
			{
				if (WaitHandle == null)
				{
					WaitHandle = new WaitUntil(() => IsCompleted);
				}

				return this;
			}
		}

		public PopupTypeId PopupType
		{
			get { return _type; }
		}

		public string Text
		{
			get { return _text; }
		}

		public string TitleText
		{
			get { return _title; }
		}

		public void Close()
		{
			// ParentState is cleared after Exit, so a later Close or Dispose does nothing.
			if (ParentState != null)
			{
				ParentState.Exit();
				ParentState = null;
			}
		}

		public PopupCommandId Result { get; set; }
		
		public bool IsCompleted { get; set; }

		public object WaitHandle { get; set; }

		protected override void Dispose(bool disposing)
		{
			if (ParentState != null)
			{
				ParentState.Exit();
				ParentState = null;
			}
		}
	}

	internal class UnityPopupControllerArgs : StateArgs
	{
		public UnityPopupController PopupController { get; }

		public UnityPopupControllerArgs(UnityPopupController c)
		{
			PopupController = c;
		}
	}

	#endregion
}
