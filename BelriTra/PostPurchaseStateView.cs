/*
 * Shows the credits bought, lets the player spin, then shows the multiplier and bonus handed back
 * by the owning state. The spin button only raises an event, so the outcome is decided elsewhere.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace BelriTra
{
    /// <summary>
    /// Post-purchase game view: the bought credits, the spin, the multiplier won and the bonus.
    /// </summary>
    public sealed class PostPurchaseStateView : RalteroStateView
    {
        [SerializeField]
        private Text _credits;

        [SerializeField]
        private Text _multiplier;

        [SerializeField]
        private Text _bonus;

        public event EventHandler SpinPressed;

        public void Initialize(string credits)
        {
            _credits.text = credits;
        }

        public void ShowResult(float multiplier, string bonus)
        {
            // Invariant culture keeps the decimal point a dot on every device, so 1.5 shows as
            // x1.5 rather than x1,5.
            _multiplier.text = "x" + multiplier.ToString(CultureInfo.InvariantCulture);
            _bonus.text = bonus;
        }

        public void OnSpin()
        {
            if (SpinPressed != null)
            {
                GameRoot.Tools.PlayButtonClickSound();
                SpinPressed(this, EventArgs.Empty);
            }
        }

        public void OnClose()
        {
            GameRoot.Tools.PlayButtonClickSound();
            Exit();
        }
    }
}
