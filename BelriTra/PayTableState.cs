using PrineFen.Foundation;

namespace BelriTra
{
    /// <summary>
    /// Pay table dialog over the slot; closing it returns to the slot, which unpauses itself.
    /// </summary>
    public sealed class PayTableState : RalteroStateDialog
    {
        private PayTableStateArgs _args;

        public PayTableState()
        {
        }

        protected override void OnPush(StateArgs args)
        {
            base.OnPush(args);
            _args = args as PayTableStateArgs;
        }

        protected override void OnLevelLoaded()
        {
            base.OnLevelLoaded();

            PayTableStateView view = ContentManager.GetComponent<PayTableStateView>();
            if (view != null && _args != null)
            {
                view.Initialize(_args.SlotConfig.Paytable.ToArrayForPaytable());
            }
        }
    }
}
