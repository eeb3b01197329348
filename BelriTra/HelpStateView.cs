/*
 * Implements the help screen view. Awake fills the version label and the user id label, and the
 * button callbacks raise ReportProblemClick or TapToCopyUserId.
 */
using System;

using UnityEngine.UI;
using PrineFen.Foundation;
using UnityEngine;

namespace BelriTra
{
	public sealed class HelpStateView : RalteroStateView
	{
		public event EventHandler ReportProblemClick;
		public event EventHandler TapToCopyUserId;

		public void OnExitPressed()
		{
            GameRoot.Tools.PlayButtonClickSound();

            Exit();
		}

		public void OnReportProblemClick()
		{
			if (ReportProblemClick != null)
			{
				ReportProblemClick(this, EventArgs.Empty);
			}
		}

		public void OnTapToCopyUserId()
		{
			if(TapToCopyUserId != null)
			{
				// Sends the label's current text rather than the player id itself, so the copied
				// value is whatever Awake wrote into the label.
				TapToCopyUserId(this, new DataEventArgs<string>(_userID.text));
			}
		}

		[SerializeField] 
		private Text _version;

		[SerializeField]
		private Text _userID;

		void Awake()
		{
			if(_version != null)
			{
				_version.text = string.Format("Version {0}", UnityEngine.Application.version);
			}

			if(_userID != null)
			{
				// Each label is filled only if its reference is assigned in the inspector.
				_userID.text = GameRoot.Info.Player.Id.ToString();
			}
		}
    }
}
