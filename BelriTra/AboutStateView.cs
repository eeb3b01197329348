/*
 * Backs the about screen's labels and buttons. Awake fills the version label from
 * Application.version and the user-id label from the current player's id. The public methods raise
 * events that AboutState handles, and OnExit plays the click sound before leaving. The copy event
 * sends the label's current text, so it carries the id only after Awake has filled it in.
 */
using System;
using PrineFen.Foundation;
using UnityEngine;
using UnityEngine.UI;

namespace BelriTra
{
    public sealed class AboutStateView : RalteroStateView
    {
        [SerializeField]
        private Text _version;

        [SerializeField]
        private Text _userID;

        public event EventHandler PrivacyPolicyClick;
        public event EventHandler TermsOfServiceClick;
        public event EventHandler TapToCopyUserId;

        public void OnExit()
        {
            // The sound is started before Exit, so it is queued while the screen is still open.
            GameRoot.Tools.PlayButtonClickSound();
            this.Exit();
        }

        public void OnPrivacyPolicyClick()
        {
            if (this.PrivacyPolicyClick != null)
            {
                this.PrivacyPolicyClick(this, EventArgs.Empty);
            }
        }

        public void OnTermsOfServiceClick()
        {
            if (this.TermsOfServiceClick != null)
            {
                this.TermsOfServiceClick(this, EventArgs.Empty);
            }
        }

        public void OnTapToCopyUserId()
        {
            if (this.TapToCopyUserId != null)
            {
                this.TapToCopyUserId(this, new DataEventArgs<string>(_userID.text));
            }
        }

        private void Awake()
        {
            // Either label may be left unassigned in the inspector, in which case it is simply
            // skipped.
            if (_version != null)
            {
                _version.text = string.Format("Version {0}", Application.version);
            }

            if (_userID != null)
            {
                _userID.text = GameRoot.Info.Player.Id.ToString();
            }
        }
    }
}
