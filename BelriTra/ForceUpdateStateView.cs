/*
 * Backs the update dialog. Initialize fills in the message, disables OK in the editor and on
 * non-mobile platforms, and shows or hides the optional close button. OnOk raises OkPressed, and
 * OnClose exits.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

namespace BelriTra
{
	public sealed class ForceUpdateStateView : RalteroStateView
	{
		public event EventHandler OkPressed;

		[SerializeField] 
		private Button _okButton;

		[SerializeField] 
		private Button _closeButton;

		[SerializeField]
		private Text _okButtonText;

		[SerializeField]
		private Text _text;
		
		public void Initialize(string text, bool showCloseButton)
		{
			_text.text = text;
			
			// OK stays clickable only on a mobile player outside the editor; for example, a
			// desktop build shows it non-interactive.
			if(Application.isEditor || !Application.isMobilePlatform)
			{
				_okButton.interactable = false;
			}

			if (_closeButton != null)
			{
				_closeButton.gameObject.SetActive(showCloseButton);
			}
		}

		public void OnOk()
		{
			// The click sound plays only when OkPressed has a subscriber, whereas OnClose always
			// plays it.
			if (OkPressed != null)
			{
				GameRoot.Tools.PlayButtonClickSound();
				OkPressed(this, EventArgs.Empty);
			}
		}

		public void OnClose()
		{
            GameRoot.Tools.PlayButtonClickSound();

			Exit();
		}
	}
}
