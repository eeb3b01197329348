/*
 * Base for the slot phases that run as substates of a mini-game. On push it captures the parent as
 * IMiniGame, and its IMiniGameData properties forward to that game's slot objects, so phase code
 * can use SlotView, SlotConfig and SlotSpinResults directly. HUD events arrive through
 * ILowerHudEventHandler with empty defaults. Only the auto-spin, auto-spin-stop and spin handlers
 * are virtual, so subclasses can react to those, while pay table and bet changes do nothing in any
 * phase.
 */
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace BelriTra
{
    public abstract class GamePhase : UnityAppSubstate, ILowerHudEventHandler, IMiniGameData
    {
        #region Private Fields
        private IMiniGame _game;
        #endregion

        #region Constructors
        protected GamePhase()
        {

        }
        #endregion

        #region Protected Properties
        protected IMiniGame Game
        {
            get { return _game; }
        }
        #endregion

        #region UnityAppSubstate Implementation
        protected override void OnPush(StateArgs args)
        {
            base.OnPush(args);
            // Null when the parent is not an IMiniGame. The forwarding properties below
            // dereference _game, so they need a push under an IMiniGame parent first.
            _game = ParentState as IMiniGame;
        }

        protected override void OnPop()
        {
            base.OnPop();
        }
        #endregion

        #region IMiniGameData Implementation
        public ISlotGame SlotGame
        {
            get { return _game.SlotGame; }
        }

        public ISlotConfig SlotConfig
        {
            get { return _game.SlotConfig; }
        }

        public IGameSlotView SlotView
        {
            get { return _game.SlotView; }
        }

        public IGameSlotResources SlotResources
        {
            get { return _game.SlotResources; }
        }

        public ISlotSpinResults SlotSpinResults
        {
            get { return _game.SlotSpinResults; }
        }

        public ITournament SlotTournament
        {
            get { return _game.SlotTournament; }
        }
        #endregion

        #region ILowerHudEventHandler Implementation
        public void OnPayTablePressed()
        {

        }

        public void OnBetUpDownPressed(bool isUp)
        {
        }

        public virtual void OnAutoSpinPressed(int spinCount)
        {

        }

        public virtual void OnAutoSpinStopPressed()
        {

        }

        public virtual void OnSpinPressed()
        {

        }
        #endregion
    }
}
