using System;
using PrineFen.Foundation;

namespace BelriTra
{
    /// <summary>
    /// Post-purchase game: one spin picks a multiplier of the bought credits by the item's weights
    /// and credits the part above x1 as a bonus.
    /// </summary>
    public sealed class PostPurchaseState : RalteroStateDialog
    {
        private IStorePostPurchaseInfo _info;
        private IStoreItem _item;
        private ISlotPostPurchaseGame _game;
        private PostPurchaseStateView _view;
        private bool _isPlayed;

        public PostPurchaseState()
        {
        }

        protected override void OnPush(StateArgs args)
        {
            base.OnPush(args);

            PostPurchaseStateArgs postPurchaseArgs = args as PostPurchaseStateArgs;
            if (postPurchaseArgs == null)
            {
                throw new ArgumentException("Invalid argument provided for the post-purchase game");
            }
            _info = postPurchaseArgs.Info;
            _item = postPurchaseArgs.Item;
            _game = GameSlotsRoot.CreateGame(_info);
        }

        protected override void OnLevelLoaded()
        {
            base.OnLevelLoaded();

            _view = ContentManager.GetComponent<PostPurchaseStateView>();
            if (_view != null)
            {
                _view.Initialize(GameRoot.Tools.GetNumberString(_item.TotalCredits));
                _view.SpinPressed += OnSpinPressed;
            }
        }

        /// <summary>
        /// The purchase was credited silently, so the HUD shows the new balance when the game closes.
        /// </summary>
        protected override void OnPop()
        {
            IUpperHud hud = GameRoot.Tools.UpperHud;
            if (hud != null)
            {
                hud.SetBalance(GameRoot.Info.Player.Balance, GameConstants.DefaultBalanceAnimationTime, 1);
            }
            base.OnPop();
        }

        private void OnSpinPressed(object sender, EventArgs e)
        {
            if (_isPlayed)
            {
                return;
            }
            _isPlayed = true;

            // The bought credits are already on the balance; x1.5 on 100000 adds 50000.
            float multiplier = _info.Multipliers[_game.Spin()];
            long bonus = (long)(_item.TotalCredits * (multiplier - 1f));
            GameRoot.Info.Player.AddBalance(bonus, PlayerOperationId.Bonus, _item.ProductId);
            if (_view != null)
            {
                _view.ShowResult(multiplier, GameRoot.Tools.GetNumberString(bonus));
            }
        }
    }
}
