using System;
using System.Globalization;
using PrineFen.Foundation;

namespace BelriTra
{
    /// <summary>
    /// Piggy bank dialog: shows the piggy balance and the price to break it; breaking buys the
    /// piggy product of the game config through the purchase manager.
    /// </summary>
    public sealed class PiggyBankState : RalteroStateDialog
    {
        /// <summary>
        /// Piggy bank states between push and pop.
        /// </summary>
        private static int _statesCount;

        public PiggyBankState()
        {
        }

        /// <summary>
        /// Gets a value indicating whether a piggy bank state is on the stack.
        /// </summary>
        public static bool IsStateActive
        {
            get { return _statesCount > 0; }
        }

        protected override void OnPush(StateArgs args)
        {
            base.OnPush(args);
            ++_statesCount;
        }

        protected override void OnPop()
        {
            --_statesCount;
            base.OnPop();
        }

        protected override void OnLevelLoaded()
        {
            base.OnLevelLoaded();

            IGameTools tools = GameRoot.Tools;
            // Products are loaded as the store loads them, so the piggy product can be bought.
            if (tools.IsServerOnline && !tools.PurchaseManager.IsInitialized)
            {
                tools.PurchaseManager.LoadStoreProducts();
            }

            PiggyBankStateView view = ContentManager.GetComponent<PiggyBankStateView>();
            if (view != null)
            {
                long balance = GameRoot.Info.Player.PiggyBalance;
                decimal price = GameRoot.Info.Config.PiggyBank.GetBreakPrice(balance);
                view.Initialize(tools.GetNumberString(balance), string.Format(CultureInfo.InvariantCulture, "${0:0.00}", price));
                view.BreakPressed += OnBreakPressed;
            }
        }

        private void OnBreakPressed(object sender, EventArgs e)
        {
            IGameTools tools = GameRoot.Tools;
            if (tools.PurchaseManager.IsInitialized)
            {
                tools.Purchase(GameRoot.Info.Config.PiggyBank.ProductId, false);
            }
            else
            {
                AppTools.MessageBox(GameConstants.MsgPiggyBankNotAvailable);
            }
        }
    }
}
