/*
 * Base for phases where a round can start: a positive auto-spin count is stored on the game and
 * starts the next round at once, while zero or a negative count does nothing.
 */
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace BelriTra
{
    public abstract class StartPhase : GamePhase
    {
        #region Constructors
        protected StartPhase()
        {

        }
        #endregion

        #region LowerHud Event Handler
        public override void OnAutoSpinPressed(int spinCount)
        {
            base.OnAutoSpinPressed(spinCount);

            if (spinCount > 0)
            {
                Game.AutoSpinCounter = spinCount;
                Game.NextRound();
            }
        }
        #endregion
    }
}
