using System;
using UnityEngine;
using UnityEngine.UI;

namespace BelriTra
{
    /// <summary>
    /// Hourly bonus panel: shows the time left until the bonus opens, and its collect button is
    /// usable only while the bonus is available.
    /// </summary>
    public sealed class HourlyBonusBehaviour : MonoBehaviour
    {
        [SerializeField]
        private Text _timeLeft;

        [SerializeField]
        private Button _collectButton;

        public event EventHandler CollectPressed;

        public void OnCollectPressed()
        {
            // Pressing is possible only while the button is usable, that is while the bonus is
            // available.
            if (GameRoot.Info.HourlyBonus.IsAvailable)
            {
                GameRoot.Tools.PlayButtonClickSound();
                if (CollectPressed != null)
                {
                    CollectPressed(this, EventArgs.Empty);
                }
            }
        }

        private void Update()
        {
            IBonusCredits bonus = GameRoot.Info.HourlyBonus;
            bool available = bonus.IsAvailable;
            _collectButton.interactable = available;
            // Hours are not wrapped at a day, e.g. 1:05:09 left shows "01:05:09"; "00:00:00" once
            // the bonus is open.
            TimeSpan left = available ? TimeSpan.Zero : bonus.TimeToWait;
            _timeLeft.text = string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
        }
    }
}
