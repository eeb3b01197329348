/*
 * Base for phases that run while the reels spin. The first spin press in a phase calls
 * OnStopAllReels, so a subclass can halt its own reel sequence, then stops every reel at its final
 * stop and runs SwitchNext; later presses call the parameterless SlotView.StopAllReels. SwitchNext
 * decides what follows a spin: the bonus wheel if one was won, otherwise, after the game's
 * SpinEnded, celebration on a win, another round after the auto-spin timeout, or the bet phase.
 */
using System;
using System.Collections;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace BelriTra
{
    public abstract class SpinPhase : GamePhase
    {
        #region Private Fields
        private bool _spinPressed;
        #endregion

        #region Constructors
        protected SpinPhase()
        {

        }
        #endregion

        #region Protected Methods
        protected IEnumerator SwitchNext()
        {
            // A bonus wheel result takes priority and skips SpinEnded and the win check.
            if(SlotSpinResults.BonusWheelResult != null)
            {
                Game.GoToBonusWheel();
                yield break;
            }

            yield return StartCoroutine(Game.SpinEnded());

            if (SlotSpinResults.IsWin)
            {
                StateManager.SetState<CelebrationPhase>();
            }
            else if (Game.IsNextRound)
            {
                // The delay before an automatic next round comes from SlotConfig.AutoSpinTimeout,
                // in seconds.
                yield return new WaitForSeconds(SlotConfig.AutoSpinTimeout);
                Game.NextRound();
            }
            else
            {
                StateManager.SetState<BetPhase>();
            }
        }

        protected virtual void OnStopAllReels()
        {

        }
        #endregion

        #region LowerHud Event Handler
        public override void OnSpinPressed()
        {
            base.OnSpinPressed();

            if (_spinPressed)
            {
                SlotView.StopAllReels();
            }
            else
            {
                // OnStopAllReels runs before the stop-all coroutine starts, so a subclass's own
                // stop sequence is halted before any reel is stopped here.
                OnStopAllReels();
                StartCoroutine(StopAllReels());
                _spinPressed = true;
            }
        }
        #endregion

        #region Private Methods
        private IEnumerator StopAllReels()
        {
            AppTools.Console.Log(this, "SlotView.StopAllReels");
            var stopReelsOp = SlotView.StopAllReels(SlotSpinResults.Outcome.ReelStops, SlotSpinResults.VariableWilds);
            yield return stopReelsOp.WaitHandle;

            yield return StartCoroutine(SwitchNext());
        }
        #endregion
    }
}
