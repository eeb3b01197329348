/*
 * Base state with a full-screen fade drawn as a stretched black texture whose alpha comes from
 * _fadeColor. Starting a push fades alpha from 1 to 0 over FadeDuration and then turns fading off.
 * Starting a pop turns fading on and fades from 0 to 1. The overlay is drawn only for states in
 * full presentation mode. Name is the class name with its last "State" suffix removed.
 */
using System;
using System.Collections;
using UnityEngine;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

namespace BelriTra
{
    public abstract class RalteroState : UnityAppViewController
    {
        private const float FadeDuration = GameConstants.FadeEffectTimeout;

        /// <summary>
        /// Static, so one 1x1 texture is shared by every state; the first Awake creates it.
        /// </summary>
        private static Texture2D _fadeTexture;
        private Color _fadeColor = Color.black;
        private float _fadeTime;
        private bool _fadeActive = true; // is active by default to fade out the first loaded state after startup

        protected RalteroState()
            : base()
        {
        }

        /// <summary>Enables and disables fading of the whole screen.
        /// </summary>
        /// <param name="enabled">True to enable fade effects.</param>
        protected void SetFadeEnabled(bool enabled)
        {
            _fadeActive = enabled;
            // Enabling puts the overlay at full opacity and disabling makes it clear, so turning
            // it on covers the screen at once.
            _fadeColor.a = enabled ? 1.0f : 0.0f;
        }

        protected override IEnumerator PlayPushAnimation(PdaStackOperationId op)
        {
            // Other stack operations skip the fade and only turn the overlay off.
            if (op == PdaStackOperationId.Start)
            {
                var waitForEndOfFrame = new WaitForEndOfFrame();

                _fadeTime = 0.0f;
                SetFadePhase(1.0f);

                while (_fadeTime < FadeDuration)
                {
                    _fadeTime += Time.deltaTime;
                    SetFadePhase(Mathf.Lerp(1.0f, 0.0f, _fadeTime / FadeDuration));
                    // The same WaitForEndOfFrame instance is reused on each pass instead of
                    // allocating one per frame.
                    yield return waitForEndOfFrame;
                }

                SetFadePhase(0.0f);
            }

            _fadeActive = false;
        }

        protected override IEnumerator PlayPopAnimation(PdaStackOperationId op)
        {
            if (op == PdaStackOperationId.Start)
            {
                var waitForEndOfFrame = new WaitForEndOfFrame();

                // Fading is turned on first so the overlay is drawn while the alpha rises; it
                // stays on after the pop.
                _fadeActive = true;

                _fadeTime = 0.0f;
                SetFadePhase(0.0f);

                while (_fadeTime < FadeDuration)
                {
                    _fadeTime += Time.deltaTime;
                    SetFadePhase(Mathf.Lerp(0.0f, 1.0f, _fadeTime / FadeDuration));
                    yield return waitForEndOfFrame;
                }

                SetFadePhase(1.0f);
            }
        }

        public override string Name
        {
            get
            {
                string name = GetType().Name;
                int n = name.LastIndexOf("State");
                // E.g. "LobbyState" gives "Lobby". Because n must be above 0, a name that is just
                // "State" or has no "State" is returned unchanged.
                return (n > 0) ? name.Substring(0, n) : name;
            }
        }

        private void Awake()
        {
            if (_fadeTexture == null)
            {
                _fadeTexture = new Texture2D(1, 1);
                _fadeTexture.SetPixel(0, 0, Color.black);
                _fadeTexture.Apply();
            }
        }

        private void OnGUI()
        {
            if (_fadeActive && PresentationMode == StatePresentationModeId.Full)
            {
                // GUI.color tints the black texture, so only its alpha matters here.
                GUI.color = _fadeColor;
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), _fadeTexture);
            }
        }

        private void SetFadePhase(float value)
        {
            _fadeColor.a = value;
        }
    }
}
