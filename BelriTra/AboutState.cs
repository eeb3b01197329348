/*
 * Wires the about screen's view events to actions after the level loads. Each of the two link
 * handlers opens the address from the game config, or a fixed fallback address when the config
 * value is null or empty. The user-id handler copies the text carried by the event to the
 * clipboard.
 */
using System;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace BelriTra
{
    public sealed class AboutState : RalteroStateDialog
    {
        protected override void OnLevelLoaded()
        {
            base.OnLevelLoaded();

            AboutStateView view = ContentManager.GetComponent<AboutStateView>();
            // Handlers are attached only when the loaded content has an AboutStateView; without
            // one, nothing is subscribed.
            if (view != null)
            {
                view.PrivacyPolicyClick += this.OnPrivacyPolicyClick;
                view.TermsOfServiceClick += this.OnTermsOfServiceClick;
                view.TapToCopyUserId += this.OnTapToCopyUserIdClick;
            }
        }

        private void OnPrivacyPolicyClick(object sender, EventArgs e)
        {
            string privacyPolicyUrl = GameRoot.Info.Config.PrivacyPolicyUrl;
            if (string.IsNullOrEmpty(privacyPolicyUrl))
            {
                privacyPolicyUrl = "https://www.slotsgame.example/corporate/privacy.html";
            }

            Application.OpenURL(privacyPolicyUrl);
        }

        private void OnTermsOfServiceClick(object sender, EventArgs e)
        {
            string termsOfService = GameRoot.Info.Config.TermsOfServiceUrl;
            if (string.IsNullOrEmpty(termsOfService))
            {
                termsOfService = "https://www.slotsgame.example/corporate/terms.html";
            }

            Application.OpenURL(termsOfService);
        }

        private void OnTapToCopyUserIdClick(object sender, EventArgs e)
        {
            // Relies on the sender passing DataEventArgs<string>, as
            // AboutStateView.OnTapToCopyUserId does with the user-id label's text.
            var value = (e as DataEventArgs<string>).Value;
            UniClipboard.SetText(value);
        }
    }
}
