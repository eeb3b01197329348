/*
 * Drives the debug panel dialog. On first activation it finds the DebugPanelStateView on its
 * content, subscribes a handler to each of the view's button and toggle events, and seeds the view
 * with the current server caching flag and asset quality. After that, each handler writes directly
 * into shared game state reached through GameRoot: it resets the player, cleans the engine cache,
 * unlocks minigames, sets placement availability or sets server caching. The Dl handlers instead
 * hand one fixed test link to the tools' deeplink processor, with null as the second argument.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using PrineFen.Foundation;

namespace BelriTra
{
    public sealed class DebugPanelState : RalteroStateDialog
    {
        public DebugPanelState()
        {
        }

        protected override void OnActivate(bool firstActivate)
        {
            base.OnActivate(firstActivate);

            // Subscriptions happen only on the first activation, so reactivating the same state
            // does not attach the handlers again, and each click reaches its handler once.
            if(firstActivate)
            {
                DebugPanelStateView content =
                    ContentManager.GetComponent<DebugPanelStateView>();

				// Without a view component on the content, nothing is subscribed or seeded.
				if (content != null)
				{
					content.ResetClick += OnResetClick;
					content.ClearCacheClick +=  OnClearCacheClick;
                    content.UnlockMinigamesClick += OnUnlockMinigamesClick;
					content.DisablePlacementsClick += OnDisablePlacementsClick;
                    content.CachingEnabledClick += OnCachingEnabledClick;

                    // deeplink
                    content.DlAddcreditsClick += OnDlAddcreditsClick;
                    content.DlBuyproductClick += OnDlBuyproductClick;
                    content.DlIosnotificationClick += OnDlIosnotificationClick;
                    content.DlLinkfacebookClick += OnDlLinkfacebookClick;
                    content.DlMovetoClick += OnDlMovetoClick;
                    content.DlOpenurlClick += OnDlOpenurlClick;

					// Seeds the caching toggle from the server API's current flag and shows the
					// current asset quality as text.
					content.SetCachingEnabled(GameRoot.Tools.ServerApi.CachingEnabled);
                    content.SetAssetQuality(GameRoot.Tools.AssetQuality);
				}
            }
        }

        /// <summary>
        /// Each Dl handler passes one hard-coded link to ProcessDeeplink, so it exercises a single
        /// action with fixed parameters.
        /// </summary>
        private void OnDlOpenurlClick(object sender, EventArgs e)
        {
            GameRoot.Tools.ProcessDeeplink("gsnvds://?action=openurl?url=http%3A%2F%2Fwww.google.com", null);
        }

        private void OnDlMovetoClick(object sender, EventArgs e)
        {
            GameRoot.Tools.ProcessDeeplink("gsnvds://?action=moveto?location=ritzy_ruby", null);
        }

        private void OnDlLinkfacebookClick(object sender, EventArgs e)
        {
            GameRoot.Tools.ProcessDeeplink("gsnvds://?action=linkfacebook", null);
        }

        private void OnDlIosnotificationClick(object sender, EventArgs e)
        {
            GameRoot.Tools.ProcessDeeplink("gsnvds://?action=iosnotificationprompt", null);
        }

        private void OnDlBuyproductClick(object sender, EventArgs e)
        {
            GameRoot.Tools.ProcessDeeplink("gsnvds://?action=buyproduct?productid=1", null);
        }

        private void OnDlAddcreditsClick(object sender, EventArgs e)
        {
            GameRoot.Tools.ProcessDeeplink("gsnvds://?action=addcredits?credits=10000", null);
        }

        private void OnResetClick(object sender, EventArgs e)
		{
            IPlayerInfo player = GameRoot.Info.Player;
            IGameTools gameTools = GameRoot.Tools;

            // The reset must come before the HUD sync, because the sync reads from the same player
            // object and would otherwise show the old values.
            player.ResetToDefaults();

            gameTools.UpperHud.SyncContent(player);
		}

        private void OnClearCacheClick(object sender, EventArgs e)
        {
            // CleanCache returns false when cleaning did not happen; the outcome is only logged,
            // and no state changes either way.
            if(Caching.CleanCache())
            {
                Debug.Log("Cache is cleared.");
            }
			else
			{
                Debug.LogWarning("Cache is not cleared.");
			}
        }

        private void OnUnlockMinigamesClick(object sender, DataEventArgs<bool> e)
        {
            GameRoot.Info.MiniGames.MiniGamesUnlocked = e.Value;
        }

		private void OnDisablePlacementsClick(object sender, DataEventArgs<bool> e)
		{
            // The view's toggle means "disable", so its value is inverted: checked (true) sets
            // availability to false, and unchecked sets it to true.
            GameRoot.Tools.TapjoyManager.IsTapjoyAvailable = !e.Value;
		}

        private void OnCachingEnabledClick(object sender, DataEventArgs<bool> e)
        {
            GameRoot.Tools.ServerApi.CachingEnabled = e.Value;
        }
    }
}
