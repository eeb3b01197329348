/*
 * Idle betting phase: its first activation stops all slot animations, sets the HUD to idle, zeroes
 * the auto-spin counter and shows queued popups, and a spin press starts the next round.
 */
using System;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace BelriTra
{
    public sealed class BetPhase : StartPhase
    {
        #region Constructors
        public BetPhase()
        {

        }
        #endregion

        #region GamePhase Implementation
        protected override void OnActivate(bool firstActivate)
        {
            base.OnActivate(firstActivate);

            if (firstActivate)
            {
                AppTools.Console.Log(this, "SlotView.StopAllAnimations");
                Game.SlotView.StopAllAnimations();
                Game.Hud.SetState(HudStateId.Idle);

                // Zeroing the counter ends any auto-spin run, so a spin started from here is a
                // single round.
                Game.AutoSpinCounter = 0;                

                Game.ShowQueuedPopups();
            }
        }
        #endregion

        #region LowerHud Event Handler
        public override void OnSpinPressed()
        {
            base.OnSpinPressed();
            Game.NextRound();
        }
        #endregion


    }
}
