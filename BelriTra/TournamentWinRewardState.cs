using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace BelriTra
{
    /// <summary>
    /// Class for TournamentWinRewardState, extends RalteroStateDialog.
    /// handle states for TournamentWinRewardState
    /// </summary>
    public sealed class TournamentWinRewardState : RalteroStateDialog
    {
        /// <summary>
        /// for get reward rank.
        /// </summary>
        private int _rank;

        /// <summary>
        /// _reward
        /// </summary>
        private long _reward;

        /// <summary>
        /// mini game name for Player credits log
        /// </summary>
        private string _gameName;

        /// <summary>
        /// view
        /// </summary>
        private TournamentWinRewardStateView _view;

        /// <summary>
        /// Coin Collect Bonus Animation.
        /// </summary>
        private IAsyncOperation _opCollectAnimation;

        /// <summary>
        /// Initializes a new instance of the TournamentWinRewardState class.
        /// </summary>
        public TournamentWinRewardState()
        {
        }

        /// <summary>
        /// Called when the state is pushed to the active states stack.
        /// </summary>
        /// <param name="args">Satate arguments.</param>
        protected override void OnPush(StateArgs args)
        {
            // Rank, reward and game name keep their defaults (0, 0, null) when the args are not
            // TournamentWinRewardStateArgs.
            base.OnPush(args);
            if (args is TournamentWinRewardStateArgs)
            {
                // Set state variables with arguments
                _rank = (args as TournamentWinRewardStateArgs).Rank;
                _reward = (args as TournamentWinRewardStateArgs).Reward;
                _gameName = (args as TournamentWinRewardStateArgs).MinigameName;
            }
        }

        /// <summary>
        /// Called when a new level is loaded.
        /// </summary>
        protected override void OnLevelLoaded()
        {
            base.OnLevelLoaded();
            _view = ContentManager.GetComponent<TournamentWinRewardStateView>();

            if (_view != null)
            {
                // initialize view
                _view.CollectPressed += OnCollectPressed;

                IGameTools tools = GameRoot.Tools;
                Transform hudBalance = null;
                if (tools.UpperHud != null)
                {
                    // Without an upper HUD null is passed, and the view then keeps its balance
                    // label where it is.
                    hudBalance = tools.UpperHud.BuyButton.transform.parent;
                }

                _view.Initialize(_rank, _reward, hudBalance);
            }
        }

        /// <summary>
        /// Called when collect button pressed.
        /// just add reward to player balance after collect animation.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event argument.</param>
        private void OnCollectPressed(object sender, System.EventArgs e)
        {
            // add reward to player balance after collect animation
            GameRoot.Info.Player.AddBalance(_reward, PlayerOperationId.TournamentPayout, _gameName);
        }

        /// <summary>
        /// LateUpdate is called at the end of Update.
        /// </summary>
        private void LateUpdate()
        {
            // if view init and tools set
            if (_view != null && GameRoot.Tools.UpperHud != null)
            {
                // Called every frame with zero rollup time, so the popup label shows the HUD
                // balance as it is at that moment.
                long balance = GameRoot.Tools.UpperHud.CreditsBalance;

                // update view balance animation
                _view.SetBalance(balance, 0);
            }
        }
    }
}
