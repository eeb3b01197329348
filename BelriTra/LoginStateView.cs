/*
 * Login screen view with Facebook and guest buttons. Its public handlers play a click sound and
 * raise LoginFacebookPressed or ContinuePressed, and SetFbLoginEnabled sets the buttons'
 * interactivity again.
 */
using PrineFen.Foundation;
using UnityEngine;
using UnityEngine.UI;

namespace BelriTra
{
    public sealed class LoginStateView : RalteroStateView
    {
        [SerializeField]
        private Button _fbButton;
        
        [SerializeField]
        private Button _guestButton;

        public event System.EventHandler LoginFacebookPressed;

        public event System.EventHandler ContinuePressed;

        public void SetFbLoginEnabled(bool enableFbButton)
        {
            _fbButton.interactable = enableFbButton;
            // The guest button is always re-enabled, whatever the Facebook flag is.
            _guestButton.interactable = true;
        }

        public void OnLoginFacebook()
        {
            // With no subscriber nothing happens, not even the sound.
            if (LoginFacebookPressed != null)
            {
                GameRoot.Tools.PlayButtonClickSound();
                LoginFacebookPressed(this, System.EventArgs.Empty);

                // After a Facebook press both buttons stay disabled until SetFbLoginEnabled is
                // called.
                _fbButton.interactable = false;
                _guestButton.interactable = false;
            }
        }

        public void OnContinue()
        {
            if (ContinuePressed != null)
            {
                GameRoot.Tools.PlayButtonClickSound();
                ContinuePressed(this, System.EventArgs.Empty);
            }
        }
    }
}
