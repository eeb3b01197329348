/*
 * Accumulates simulation statistics one spin at a time through AddSpinResults. Spin counts and
 * credit totals are updated for every spin. Per-outcome, per-payrule and winning-spin records are
 * kept only when the config has paylines and the matching SimulationSettings flag is set. The
 * read-only properties derive return-to-player ratios from the totals and copy the collected
 * records out into new arrays.
 */
using System.Collections.Generic;

namespace BelriTra
{
    internal class SlotSimulationResults : ISlotSimulationResults
    {
        public SlotSimulationResults(ISlotConfig config, SimulationSettings settings)
        {
            _config = config;
            _settings = settings;
        }
        
        /// <summary>
        /// Each call counts as one spin, so adding the same result twice counts it twice in every
        /// total.
        /// </summary>
        public void AddSpinResults(ISlotSpinResults spinResults)
        {
            // outcome statistics require paylines
            if(_config.NumberOfPaylines > 0)
            {
                if (_settings.OutcomeStatistics)
                {
                    var payline = _config.Paylines[0]; // only the first payline is tracked
                    var symbols = payline.GetSymbols(spinResults.Outcome);
                    var outcomeName = payline.GetOutcomeName(spinResults.Outcome);

                    var outcome = default(SlotSimulationOutcome);

                    // Outcomes are merged by name, so the symbols recorded are those of the first
                    // spin with that name; later spins only add to the totals.
                    if (_outcomes.TryGetValue(outcomeName, out outcome))
                    {
                        outcome.CreditsBet += spinResults.Bet;
                        outcome.CreditsWon += spinResults.TotalWin;
                        outcome.HitCount += 1;
                    }
                    else
                    {
                        outcome = new SlotSimulationOutcome(outcomeName, symbols);
                        outcome.CreditsBet = spinResults.Bet;
                        outcome.CreditsWon = spinResults.TotalWin;
                        outcome.HitCount = 1;
                        _outcomes.Add(outcomeName, outcome);
                    }
                }

                if (_settings.PayruleStatistics)
                {
                    // Line wins scale by the line bet and other wins by the whole bet. For
                    // example, payout 5 with line bet 2 and bet 20 adds 10 credits for a line win
                    // or 100 for a scatter.
                    var lineBet = spinResults.LineBet;
                    var statistics = default(SlotSimulationPayruleStatistics);
                    foreach (var winInfo in spinResults.Wins)
                    {
                        // Entries are keyed by the pay rule object, so each rule instance gets its
                        // own statistics.
                        if (_payrules.TryGetValue(winInfo.Payrule, out statistics))
                        {
                            if (winInfo.IsLineWin)
                            {
                                statistics.CreditsWon += winInfo.Payout*lineBet;
                            }
                            else
                            {
                                statistics.CreditsWon += (winInfo.Payout*spinResults.Bet);
                            }
                            statistics.HitCount += 1;
                        }
                        else
                        {
                            statistics = new SlotSimulationPayruleStatistics(winInfo.Payrule);
                            if (winInfo.IsLineWin)
                            {
                                statistics.CreditsWon = winInfo.Payout*lineBet;
                            }
                            else
                            {
                                statistics.CreditsWon = (winInfo.Payout*spinResults.Bet);
                            }
                            statistics.HitCount = 1;
                            _payrules.Add(winInfo.Payrule, statistics);
                        }
                    }
                }

                if (_settings.WinStatistics)
                {
                    if (spinResults.IsWin)
                    {
                        // Keeps a reference to every winning spin result, so memory grows with the
                        // number of wins.
                        _wins.Add(spinResults);
                    }
                }
            }

            _numberOfSpins++;

            // Free spins and respins add no bet to credits in but count as bonus spins. A spin
            // with a bonus wheel result adds its bet and also counts as a bonus spin, while every
            // other spin adds only its bet. All wins go into credits out.
            if ((spinResults.SpinMode == SlotSpinModeId.FreeSpin) ||
                (spinResults.SpinMode == SlotSpinModeId.Respin))
            {
                _numberOfBonusSpins++;
                _creditsOutBonusSpins += spinResults.TotalWin;
            }
            else if (spinResults.BonusWheelResult != null)
            {
                _creditsIn += spinResults.Bet;
                _numberOfBonusSpins++;
                _creditsOutBonusSpins += spinResults.TotalWin;
            }
            else
            {
                _creditsIn += spinResults.Bet;
            }
            
            _creditsOut += spinResults.TotalWin;
        }

        public SimulationSettings Settings
        {
            get
            {
                return _settings;
            }
        }

        public int TotalSpins
        {
            get
            {
                return _numberOfSpins;
            }
        }

        public int TotalBonusSpins
        {
            get
            {
                return _numberOfBonusSpins;
            }
        }

        public long TotalCreditsIn
        {
            get
            {
                return _creditsIn;
            }
        }

        public long TotalCreditsOut
        {
            get
            {
                return _creditsOut;
            }
        }

        public long TotalBonusSpinsCreditsOut
        {
            get
            {
                return _creditsOutBonusSpins;
            }
        }

        /// <summary>
        /// Divides credits out by credits in: 950 out of 1000 in gives 0.95. With nothing in, it
        /// returns 0.
        /// </summary>
        public float TotalReturnToPlayer
        {
            get
            {
                if (_creditsIn > 0)
                {
                    return (float)((double)_creditsOut / _creditsIn);
                }
                return 0f; 
            }
        }

        /// <summary>
        /// Bonus-spin winnings are measured against all credits in, so this is the bonus share of
        /// the total return.
        /// </summary>
        public float TotalBonusSpinsReturnToPlayer
        {
            get
            {
                if (_creditsIn > 0)
                {
                    return (float)((double)_creditsOutBonusSpins / _creditsIn);
                }
                return 0f;
            }
        }

        /// <summary>
        /// Gives total spins per bonus spin: 1000 spins including 10 bonus spins gives 100. It
        /// returns 0 when bonus spins have paid nothing, even if some took place.
        /// </summary>
        public float PlaysPerHit
        {
            get
            {
                if (_creditsOutBonusSpins > 0)
                {
                    return (float)((double)_numberOfSpins / _numberOfBonusSpins);
                }
                return 0f;
            }
        }

        /// <summary>
        /// Each read copies the list into a new array.
        /// </summary>
        public ISlotSpinResults[] Wins
        {
            get
            {
                return _wins.ToArray();
            }
        }

        /// <summary>
        /// Copies the dictionary values into a new array, whose order is whatever the dictionary
        /// enumerates and not guaranteed to be insertion order.
        /// </summary>
        public ISlotSimulationOutcome[] Outcomes
        {
            get
            {
                var items = new SlotSimulationOutcome[_outcomes.Count];
                _outcomes.Values.CopyTo(items, 0);
                return items;
            }
        }

        public ISlotSimulationPayruleStatistics[] Payrules
        {
            get
            {
                var payrules = new SlotSimulationPayruleStatistics[_payrules.Count];
                _payrules.Values.CopyTo(payrules, 0);
                return payrules;
            }
        }

        private readonly ISlotConfig _config;
        private readonly SimulationSettings _settings;
        private long _creditsIn;
        private long _creditsOut;
        private long _creditsOutBonusSpins;
        private int _numberOfSpins;
        private int _numberOfBonusSpins;
        /// <summary>
        /// The constructor arguments are initial capacities only; the collections grow as needed.
        /// </summary>
        private Dictionary<string, SlotSimulationOutcome> _outcomes = new Dictionary<string, SlotSimulationOutcome>(1024);
        private Dictionary<ISlotPayrule, SlotSimulationPayruleStatistics> _payrules = new Dictionary<ISlotPayrule, SlotSimulationPayruleStatistics>(32);
        private List<ISlotSpinResults> _wins = new List<ISlotSpinResults>(1024);
    }
}
