/*
 * Forms the view side of the debug panel, turning UI button and toggle callbacks into C# events
 * that DebugPanelState subscribes to. Plain buttons raise their event with EventArgs.Empty. The
 * three toggle callbacks read the current isOn of their serialized Toggle and send it in
 * DataEventArgs<bool>. Each raiser checks its event for null first, so a click before anything
 * subscribes is silently dropped. Two setters let the state push the caching flag and the asset
 * quality into the view.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using PrineFen.Foundation;

namespace BelriTra
{
    public sealed class DebugPanelStateView : RalteroStateView
    {
        public event EventHandler ResetClick;
        public event EventHandler ClearCacheClick;
        public event EventHandler<DataEventArgs<bool>> UnlockMinigamesClick;
        public event EventHandler<DataEventArgs<bool>> DisablePlacementsClick;
        public event EventHandler<DataEventArgs<bool>> CachingEnabledClick;

        public event EventHandler DlMovetoClick;
        public event EventHandler DlOpenurlClick;
        public event EventHandler DlAddcreditsClick;
        public event EventHandler DlBuyproductClick;
        public event EventHandler DlLinkfacebookClick;
        public event EventHandler DlIosnotificationClick;

        /// <summary>
        /// Appends the enum's name to a fixed label; for example, a value named High shows as
        /// "Asset quality: High".
        /// </summary>
        public void SetAssetQuality(AssetQualityId quality)
        {
            _assetQualityText.text = "Asset quality: " + quality.ToString();
        }

        public void SetCachingEnabled(bool enabled)
        {
            // Only moves the visual toggle. The value the state later receives comes from reading
            // isOn again in OnCachingEnabledClick.
            _toggleCachingEnabled.isOn = enabled;
        }

        /// <summary>
        /// Plays the shared click sound, then closes the panel through the base view's Exit.
        /// </summary>
        public void OnClose()
        {
            GameRoot.Tools.PlayButtonClickSound();

            Exit();
        }

        public void OnResetClick()
        {
			if (ResetClick != null)
			{
				ResetClick(this, EventArgs.Empty);
			}
        }

        public void OnClearCacheClick()
        {
			if (ClearCacheClick != null)
			{
				ClearCacheClick(this, EventArgs.Empty);
			}
        }

		/// <summary>
		/// _toggleAd feeds DisablePlacementsClick, and its checked state means placements are
		/// disabled; the state inverts it before storing.
		/// </summary>
		[SerializeField] private Toggle _toggleAd;
        [SerializeField] private Toggle _toggleUnlockMiniGames;
        [SerializeField] private Toggle _toggleCachingEnabled;

        [SerializeField] private Text _assetQualityText;

        public void OnUnlockMinigamesClick()
        {
			if (UnlockMinigamesClick != null)
			{
				// Sends the toggle state as it is after the click, so true means the minigames
				// should be unlocked.
				UnlockMinigamesClick(this, new DataEventArgs<bool>(_toggleUnlockMiniGames.isOn));
			}
        }

        public void OnDisablePlacementsClick()
        {
			if (DisablePlacementsClick != null)
			{
                DisablePlacementsClick(this, new DataEventArgs<bool>(_toggleAd.isOn));
			}
        }

        public void OnCachingEnabledClick()
        {
			if(CachingEnabledClick != null)
			{
                CachingEnabledClick(this, new DataEventArgs<bool>(_toggleCachingEnabled.isOn));
			}
        }

        /// <summary>
        /// The six Dl raisers carry no data. The link each one triggers is fixed in the subscribing
        /// state, not here.
        /// </summary>
        public void OnDlMovetoClick()
        {
            if (DlMovetoClick != null)
            {
                DlMovetoClick(this, EventArgs.Empty);
            }
        }

        public void OnDlOpenurlClick()
        {
            if (DlOpenurlClick != null)
            {
                DlOpenurlClick(this, EventArgs.Empty);
            }
        }

        public void OnDlAddcreditsClick()
        {
            if (DlAddcreditsClick != null)
            {
                DlAddcreditsClick(this, EventArgs.Empty);
            }
        }

        public void OnDlBuyproductClick()
        {
            if (DlBuyproductClick != null)
            {
                DlBuyproductClick(this, EventArgs.Empty);
            }
        }

        public void OnDlLinkfacebookClick()
        {
            if (DlLinkfacebookClick != null)
            {
                DlLinkfacebookClick(this, EventArgs.Empty);
            }
        }

        public void OnDlIosnotificationClick()
        {
            if (DlIosnotificationClick != null)
            {
                DlIosnotificationClick(this, EventArgs.Empty);
            }
        }
    }
}
