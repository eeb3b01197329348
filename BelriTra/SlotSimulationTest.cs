/*
 * Runs a batch of base-game spins at one bet, adding each result to a SlotSimulationResults and
 * raising SpinCompleted after each. Free spins awarded by a spin are played right after it,
 * depth-first. Respins follow while they keep winning, so bonus play is recorded in the order it
 * happens.
 */
using System;

namespace BelriTra
{
    internal class SlotSimulationTest : ISlotSimulationTest
    {
        internal SlotSimulationTest(ISlotGame game)
        {
            _slotGame = game;
        }

        public event EventHandler<SlotSimulationEventArgs> SpinCompleted;
        
        public ISlotGame Game
        {
            get
            {
                return _slotGame;
            }
        }
        
        /// <summary>
        /// Builds settings from only the bet and trial count; the statistics flags keep their
        /// defaults.
        /// </summary>
        public ISlotSimulationResults Run(int spinCount, int bet)
        {
            var settings = new SimulationSettings{ Bet = bet, NumberOfTrials = spinCount };
            return Run(settings);
        }

        public ISlotSimulationResults Run(SimulationSettings settings)
        {
            var results = new SlotSimulationResults(_slotGame.Config, settings);

            // The same parameters object is reused for every base and free spin.
            var spinParams = new SpinParams{ Bet = settings.Bet }; 

            for (int i = 0; i < settings.NumberOfTrials; i++)
            {
                var spinResults = _slotGame.Spin(spinParams, SlotSpinModeId.Default);
                results.AddSpinResults(spinResults);
                // One event-args object is reused and overwritten for every spin, so a handler
                // must copy any value it keeps. TrialIndex is set only here, so free-spin and
                // respin events carry the current trial's index.
                if (SpinCompleted != null)
                {
                    _args.TrialIndex = i;
                    _args.SpinResults = spinResults;
                    SpinCompleted(this, _args);
                }
                
                RunFreeSpins(spinParams, results, spinResults.FreeSpins);

                if (spinResults.RespinReelIndexes != null)
                {
                    RunRespins(spinParams, results, spinResults.RespinReelIndexes);
                }
            }

            return results;
        }

        public void Dispose()
        { }

        private void RunFreeSpins(SpinParams spinParams, SlotSimulationResults results, int numberOfSpins)
        {
            for (int i = 0; i < numberOfSpins; i++)
            {
                var spinResults = _slotGame.Spin(spinParams, SlotSpinModeId.FreeSpin);
                results.AddSpinResults(spinResults);
                if (SpinCompleted != null)
                {
                    _args.SpinResults = spinResults;
                    SpinCompleted(this, _args);
                }
                // A free spin that awards more free spins plays them before this loop continues.
                RunFreeSpins(spinParams, results, spinResults.FreeSpins);
            }
        }

        /// <summary>
        /// Each respin locks the reels listed by the previous result, and a new respin follows only
        /// when it wins; a null list ends the chain.
        /// </summary>
        private void RunRespins(SpinParams spinParams, SlotSimulationResults results, int[] respinIndexes)
        {
            if (respinIndexes != null)
            {
                var respinSpinParams = new SpinParams { Bet = spinParams.Bet, RespinReelsLocked = respinIndexes };
                var spinResults = _slotGame.Spin(respinSpinParams, SlotSpinModeId.Respin);
                results.AddSpinResults(spinResults);
                if (SpinCompleted != null)
                {
                    _args.SpinResults = spinResults;
                    SpinCompleted(this, _args);
                }

                if (spinResults.TotalWin > 0)
                {
                    RunRespins(spinParams, results, spinResults.RespinReelIndexes);
                }
            }
        }

        private readonly ISlotGame _slotGame;
        private readonly SlotSimulationEventArgs _args = new SlotSimulationEventArgs();
    }
}
