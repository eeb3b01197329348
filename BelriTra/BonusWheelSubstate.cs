/*
 * Runs a bonus wheel as a substate of a mini-game parent. OnPush takes the wheel config, stop
 * symbol, resources and line bet from BonusWheelSubstateArgs. OnActivate finds or builds the wheel
 * view, then a chain of coroutines plays the intro, spins the wheel to the stop symbol, rolls up
 * the win and closes. While this runs, Update copies the payout of the wheel index the view
 * reports into the multiplier display every frame. Close returns control to the parent through
 * CloseBonusWheel, and OnPop disposes the view and clears its references.
 */
using System;
using System.Collections;
using System.Diagnostics;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace BelriTra
{
    public sealed class BonusWheelSubstate : UnityAppSubstate
    {
        #region Private Fields
        private ISlotBonusWheel _config;
        private ISlotWheelVisualConfig _visualConfig;
        private ISlotWheelSymbolInstance _stopSymbol;
        private IGameSlotResources _resources;
        private IGameBonusWheelView _view;
        private IMiniGame _game;

		private bool _isLine;
		private long _lineBet;
		private int _lineBetMultiplier;
        #endregion

        #region constructors
        public BonusWheelSubstate()
        {
            
        }
        #endregion

        #region UnityAppSubstate Implementation
        protected override void OnPush(StateArgs args)
        {
            base.OnPush(args);
            _game = ParentState as IMiniGame;
            // Only BonusWheelSubstateArgs supply the wheel data; with any other args the fields
            // are left as they were.
            var data = args as BonusWheelSubstateArgs;
            if (data != null)
            {
                _config = data.Config;
                _visualConfig = data.VisualConfig;
                _stopSymbol = data.StopSymbol;
                _resources = data.Resources;
				_lineBet = data.LineBet;
				_lineBetMultiplier = data.LineBetMultiplier;
			}
        }

        /// <summary>
        /// The view is disposed before the base pop. The line bet fields are not cleared here and
        /// are overwritten on the next push.
        /// </summary>
        protected override void OnPop()
        {           
            if (_view != null)
            {
                _view.Dispose();
                _view = null;
            }
            _config = null;
            _visualConfig = null;
            _resources = null;
            _stopSymbol = null;

            base.OnPop();
        }

        protected override void OnActivate(bool firstActivate)
        {
            base.OnActivate(firstActivate);
            var subStateBehaviour = ContentManager.GetComponent<BonusWheelSubstateView>();
            if (subStateBehaviour != null)
            {
                // With no stored wheel root, the wheel view is built from config and resources
                // under the mini-game's SlotRoot, and the wheel and slot roots are recorded on the
                // substate view. Once a root is stored, later activations reuse the
                // IGameBonusWheelView component found on it.
                if (subStateBehaviour.BonusWheelViewRoot == null)
                {
                    var mainView = ContentManager.GetComponent<MiniGameStateView>();
                    if (mainView != null)
                    {
                        _view = GameSlotViewRoot.CreateBonusWheelView(_config, _visualConfig, _resources);
                        _view.ParentTransform = mainView.SlotRoot;

                        _resources.BonusWheelTransform.gameObject.SetActive(true);

                        subStateBehaviour.BonusWheelViewRoot = _resources.BonusWheelTransform.parent.gameObject;
                        subStateBehaviour.SlotViewRoot = _resources.SlotTransform.parent.gameObject;

                        subStateBehaviour.BonusWheelViewRoot.transform.SetAsLastSibling();
                        // The wheel root is moved to the top of its siblings but left inactive
                        // here.
                        subStateBehaviour.BonusWheelViewRoot.SetActive(false);

                        subStateBehaviour.AnimationPrevBonusWheel.SetAsLastSibling();
                    }
                }
                else
                {
                    _view = subStateBehaviour.BonusWheelViewRoot.GetComponent<IGameBonusWheelView>();
                }

                subStateBehaviour.enabled = true;
                // The spin sequence starts only when the substate view component exists.
                StartCoroutine(StartProcess());
            }
        }
        #endregion

		private void Update()
		{
            var subStateBehaviour = ContentManager.GetComponent<BonusWheelSubstateView>();
            if (subStateBehaviour != null && _view != null)
            {                               
                // The config is indexed by the view's current WheelIndex, so the multiplier shown
                // follows whatever index the view reports.
                subStateBehaviour.SetMultiplier(_config[_view.WheelIndex].Payout);
            }
		}

        #region Private Methods
        private IEnumerator StartProcess()
        {
            var subStateBehaviour = ContentManager.GetComponent<BonusWheelSubstateView>();
            if (subStateBehaviour != null)
            {
				// The intro and the view initialization run in order and each is waited on; only
				// then is the intro stopped and the spin started.
				yield return StartCoroutine(subStateBehaviour.PrevBonusWheel(_lineBetMultiplier));
				yield return StartCoroutine(subStateBehaviour.Initialize(_lineBet, _lineBetMultiplier, _resources.SlotTransform.localScale));

				subStateBehaviour.StopPrevBonusWheel();
				StartCoroutine(SpinInternal());
			}
        }

        private IEnumerator SpinInternal()
        {
			// The rollup lasts timeRollup seconds. Lightning starts 9 - 6 = 3 seconds into it, and
			// the fireworks are hidden 6 seconds later, at the end of the rollup.
			int timeRollup = 9;
			float durationLightning = 6f;
			var wheelSpinAsync = _view.Spin(_stopSymbol.Index);
			yield return wheelSpinAsync.WaitHandle;


			var subStateBehaviour = ContentManager.GetComponent<BonusWheelSubstateView>();
			if (subStateBehaviour != null) 
			{

				// The total win is the line bet times the multiplier read back from the view; for
				// example, a line bet of 50 with multiplier 4 gives 200.
				long totalWinAmount = subStateBehaviour.LineBetValue * subStateBehaviour.MultiplierValue;
				subStateBehaviour.SetTotalWin(totalWinAmount, timeRollup);
				subStateBehaviour.CoinsFireworkRoot.SetActive(true);
				yield return new WaitForSeconds(timeRollup-durationLightning);
                _view.RunLightning();

				yield return new WaitForSeconds(durationLightning);
				subStateBehaviour.CoinsFireworkRoot.SetActive(false);
			}

			// Close runs whether or not the substate view component was found after the spin.
			StartCoroutine(Close());
        }

        private IEnumerator Close()
        {
			var subStateBehaviour = ContentManager.GetComponent<BonusWheelSubstateView>();
			if (subStateBehaviour != null)
			{
				yield return StartCoroutine(subStateBehaviour.Close());
				subStateBehaviour.BonusWheelViewRoot.SetActive(false);
				subStateBehaviour.enabled = false;
			}

			// The parent is told to close the wheel last, after the view's close animation has
			// finished.
			_game.CloseBonusWheel();
		}
        #endregion
    }

    /// <summary>
    /// Carries the data OnPush reads; the constructor's multiplier argument is stored as
    /// LineBetMultiplier.
    /// </summary>
    public class BonusWheelSubstateArgs: StateArgs
    {
        public BonusWheelSubstateArgs(ISlotBonusWheel config, ISlotWheelVisualConfig visualConfig, ISlotWheelSymbolInstance stopSymbol, long lineBet, int multiplier, IGameSlotResources resources)
        {
            Config = config;
            VisualConfig = visualConfig;
            StopSymbol = stopSymbol;
            Resources = resources;
			LineBet = lineBet;
			LineBetMultiplier = multiplier;
		}

        public ISlotBonusWheel Config { get; private set; }
        public ISlotWheelVisualConfig VisualConfig { get; private set; }
        public ISlotWheelSymbolInstance StopSymbol { get; private set; }
        public IGameSlotResources Resources { get; private set; }
        public long LineBet { get; private set; }
		public int LineBetMultiplier { get; private set; }
	}
}
