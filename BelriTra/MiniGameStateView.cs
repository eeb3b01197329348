/*
 * Exposes, read-only, the scene references of the mini-game's state view that are set through
 * serialized inspector fields: the HUD as IUniversalHud, the slot and tournament roots, and the
 * big-win animation object. BonusWheelSubstate places its wheel view under SlotRoot.
 */
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace BelriTra
{
    public sealed class MiniGameStateView : RalteroStateView
    {
        #region Private Fields
        [SerializeField]
        private UniversalHudBehaviour _hud;

        [SerializeField]
        private Transform _slotRoot;

        [SerializeField]
        private Transform _tournamentRoot;

        [SerializeField]
        private GameObject _animationBigWin;
        #endregion

        #region Public Properties
        public IUniversalHud Hud
        {
            get { return _hud; }
        }

        public Transform SlotRoot
        {
            get { return _slotRoot; }
        }

        public Transform TournamentRoot
        {
            get { return _tournamentRoot; }
        }

        public GameObject BigWinAnimation
        {
            get { return _animationBigWin; }
        }
        #endregion
    }
}
