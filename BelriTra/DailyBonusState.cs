/*
 * Dialog state that shows the daily bonus view and keeps its balance text in step with the upper
 * HUD. When the level loads it finds the view, passes it the bonus data and subscribes to its
 * collect event. It also moves the view's balance panel onto the HUD buy button's container. Every
 * LateUpdate copies the HUD credit balance into that text, and a collect press is handed to the
 * shared bonus object.
 */
using System;
using UnityEngine;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine.UI;

namespace BelriTra
{
    public sealed class DailyBonusState : RalteroStateDialog
    {
        private UpperHudBehaviour _hud;
        private Text _balance;

        public DailyBonusState() {}

        protected override void OnLevelLoaded()
        {
            base.OnLevelLoaded();
            DailyBonusStateView view = ContentManager.GetComponent<DailyBonusStateView>();
            if (view != null)
            {
                view.Initialize(GameRoot.Info.DailyBonus);
                view.CollectPressed += OnCollectPressed;
                
                _balance = view.Balance;

                IGameTools tool = GameRoot.Tools;
                if (tool.UpperHud != null) {
                    Transform parent = tool.UpperHud.BuyButton.transform.parent;
                    // Puts the balance panel where the HUD's buy button group is, so the dialog's
                    // balance sits over the HUD one; without a HUD the panel keeps its prefab
                    // position.
                    _balance.transform.parent.position = parent.position;
                }
            }
        }

        private void LateUpdate()
        {
            if (_balance != null && GameRoot.Tools.UpperHud != null)
            {
                // The HUD balance is re-read each frame, so the shown value follows it while the
                // HUD's own rollup animation runs.
                long balance = GameRoot.Tools.UpperHud.CreditsBalance;

                // reset rollup time
                _balance.GetComponentInChildren<RollupAnimationBehaviour>().RollupTime = 0;
                // Group separators become spaces, e.g. 1234567 formats as "1,234,567" under a
                // comma-separator culture and is shown as "1 234 567".
                _balance.text = string.Format("{0:n0}", balance).Replace(",", " ");
            }
        }

        private void OnCollectPressed(object sender, EventArgs e)
        {
            GameRoot.Info.DailyBonus.Collect();
        }
    }
}
