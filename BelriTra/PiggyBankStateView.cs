/*
 * Puts already formatted balance and price strings straight into two UI texts and turns the break
 * button into an event for the owning state; closing exits through the base view.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BelriTra
{
    /// <summary>
    /// Piggy bank view: the piggy balance, the break price, break and close.
    /// </summary>
    public sealed class PiggyBankStateView : RalteroStateView
    {
        [SerializeField]
        private Text _balance;

        [SerializeField]
        private Text _price;

        public event EventHandler BreakPressed;

        public void Initialize(string balance, string price)
        {
            _balance.text = balance;
            _price.text = price;
        }

        public void OnBreak()
        {
            // With no subscriber a break press does nothing, not even the click sound.
            if (BreakPressed != null)
            {
                GameRoot.Tools.PlayButtonClickSound();
                BreakPressed(this, EventArgs.Empty);
            }
        }

        public void OnClose()
        {
            GameRoot.Tools.PlayButtonClickSound();
            Exit();
        }
    }
}
