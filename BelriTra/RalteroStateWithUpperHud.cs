/*
 * Base for states whose content holds an upper HUD. On level load the state registers that HUD as
 * the global one and receives its button events. On pop it clears the global reference only if it
 * still points at this state's HUD. HUD buttons open the store, piggy bank or settings, or ask
 * before leaving for the lobby; several handlers do nothing.
 */
using System.Collections;
using UnityEngine;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

namespace BelriTra
{
    public abstract class RalteroStateWithUpperHud : RalteroState, IUpperHudEventHandler
    {
        protected RalteroStateWithUpperHud()
            : base()
        {
        }

        protected override void OnPop()
        {
            IUpperHud hud = ContentManager.GetComponentRecursive<IUpperHud>(false);
            // Leaves the global HUD alone if another state has since registered its own.
            if (hud == GameRoot.Tools.UpperHud)
                GameRoot.Tools.UpperHud = null;

            base.OnPop();
        }


        protected override void OnLevelLoaded()
        {
            base.OnLevelLoaded();

            IUpperHud hud = ContentManager.GetComponentRecursive<IUpperHud>(false);
            if (hud != null)
            {
                GameRoot.Tools.UpperHud = hud;
                hud.EventListener = this;
            }
        }

        public void OnBuyPressed()
        {
            // Avoids pushing a second store on top of an active one.
            if (AppTools.StateManager.ActiveState is StoreState)
                return;

            // Ad loading for the store starts alongside the push and runs as a coroutine on this
            // state.
            StartCoroutine(LoadStoreAd());
            StateManager.PushState<StoreState>();
        }

        public void OnCollectBonusPressed() {}

        public void OnGiftPressed() {}

        public void OnPiggyBankPressed()
        {
            IGameConfigParams configParams = GameRoot.Info.Config;

            // The piggy bank button does nothing while the feature is disabled in the config.
            if (configParams.PiggyBank.Enabled)
                StateManager.PushState<PiggyBankState>();
        }

        public void OnLobbyPressed()
        {
            if (AppTools.StateManager.ActiveState is LobbyState)
                return;

            IPopupController box = AppTools.ConfirmationBox("Do you want to leave this slot and return to the lobby?");
            // The lobby switch waits for the confirmation reply in OnExitToLobby.
            box.PopupClosed += OnExitToLobby;
        }

        public void OnLoyaltyProgramPressed() {}

        public void OnGearPressed()
        {
            StateManager.PushState<SettingsState>();
        }

        private void OnExitToLobby(object sender, PopupEventArgs e)
        {
            // Any reply other than yes keeps the player in the current state.
            if (e.Command == PopupCommandId.YesReply)
                StateManager.SetState<LobbyState>(new LobbyStateArgs(true));
        }

        private IEnumerator LoadStoreAd()
        {
            // Only waits for the load to finish; the result is not used.
            yield return GameRoot.Tools.TapjoyManager.LoadAdForStore().WaitHandle;
        }
    }
}
