/*
 * Popup view that shows a text and up to two buttons depending on popup type. Question shows both
 * buttons, Message shows only OK, and any other type shows neither. Captions default to Yes/No for
 * questions and Ok/Cancel otherwise unless custom texts are given. OK raises OkPressed for the
 * owning state, while Cancel exits the view directly.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PrineFen.Foundation;

namespace BelriTra
{
    public sealed class MessageBoxStateView : RalteroStateView
    {
        [SerializeField]
        private Button _okButton;

        [SerializeField]
        private Text _okButtonText;

        [SerializeField]
        private Button _cancelButton;

        [SerializeField]
        private Text _cancelButtonText;

        [SerializeField]
        private Text _text;

        public event EventHandler OkPressed;

        public void Initialize(PopupTypeId type, string text, string okText = null, string cancelText = null)
        {
            if (type == PopupTypeId.Question)
            {
                _okButton.gameObject.SetActive(true);
                _cancelButton.gameObject.SetActive(true);
            }
            else if (type == PopupTypeId.Message)
            {
                _okButton.gameObject.SetActive(true);
                _cancelButton.gameObject.SetActive(false);
            }
            else
            {
                _okButton.gameObject.SetActive(false);
                _cancelButton.gameObject.SetActive(false);
            }

            _text.text = text;

            // An empty string counts as absent, so "" also gets the default caption.
            if (string.IsNullOrEmpty(okText))
            {
                if (type == PopupTypeId.Question)
                {
                    // Example: a Question with no okText reads "Yes".
                    _okButtonText.text = "Yes";
                }
                else
                {
                    _okButtonText.text = "Ok";
                }
            }
            else
            {
                _okButtonText.text = okText;
            }

            if (string.IsNullOrEmpty(cancelText))
            {
                if (type == PopupTypeId.Question)
                {
                    _cancelButtonText.text = "No";
                }
                else
                {
                    _cancelButtonText.text = "Cancel";
                }
            }
            else
            {
                _cancelButtonText.text = cancelText;
            }
        }

        public void OnOk()
        {
            // With no subscriber the press is ignored, and no sound plays.
            if (OkPressed != null)
            {
                GameRoot.Tools.PlayButtonClickSound();
                OkPressed(this, System.EventArgs.Empty);
            }
        }

        public void OnCancel()
        {
            // Unlike OnOk, Cancel raises no event. It always plays the sound and calls Exit
            // itself.
            GameRoot.Tools.PlayButtonClickSound();
            Exit();
        }
    }
}
