/*
 * Evaluates one spin outcome against the paytable and exposes the wins and everything derived from
 * them: total win, trigger flags, sorted and filtered win lists, tease and anticipation symbols.
 * The paytable is queried with this object as the spin context, so it reads the config, outcome,
 * mode and bet from here. The spin's wins are computed once in the constructor, while tease and
 * anticipation queries call the paytable again with another second argument. The mode changes what
 * counts: in a respin only a positive total makes IsWin true and keeps respin reels.
 */
namespace BelriTra {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    class SlotSpinResults : ISlotSpinResults, ISlotSpinContext, ISlotBonusInfo
    {
        public SlotSpinResults(ISlotConfig config, ISlotSpinOutcome outcome, SlotSpinModeId mode, long bet)
        {
            _config = config;
            _outcome = outcome;
            _mode = mode;
            _bet = bet;
            // The paytable reads this object as its context, so the fields above must be set
            // before this call.
            _wins = config.Paytable.GetWins(this, 0);
            _totalWin = CalcTotalWin(_wins, bet, LineBet);

            // In a respin a win entry without pay, such as a trigger, does not count as a win; in
            // other modes any entry does.
            if (_mode == SlotSpinModeId.Respin)
                _isWin = _totalWin > 0;
            else
                _isWin = _wins.Length > 0;
        }

        public bool IsWin { get { return _isWin; } }

        public bool IsMultilineWin
        {
            get
            {
                if (_isWin)
                {
                    var count = 0;
                    foreach (var win in _wins)
                    {
                        // Only line wins are counted, and the loop returns at the second one.
                        if (win.Payrule.IsLineWin && ++count > 1)
                            return true;
                    }
                }

                return false;
            }
        }

        public bool IsBonusWin
        {
            get
            {
                if (_isWin)
                {
                    foreach (var win in _wins)
                    {
                        // Only the first bonus win decides: it counts when it has no respin reels,
                        // or, with respin reels, only in Default mode.
                        if (win.IsBonusWin)
                            return win.RespinReelIndexes == null || _mode == SlotSpinModeId.Default;
                    }
                }

                return false;
            }
        }

        public bool IsNudgeTriggered
        {
            get
            {
                var stops = _outcome.ReelStopsInitial;
                var reelStops = _outcome.ReelStops;
                // A nudge is any reel whose final stop differs from its initial stop.
                for (var i = 0; i < reelStops.Length; i++)
                {
                    if (reelStops[i] != stops[i])
                        return true;
                }

                return false;
            }
        }

        public bool IsVariableWildTriggered
        {
            get
            {
                foreach (var win in _wins)
                {
                    foreach (var symbol in win.WinSymbols)
                    {
                        if (symbol.Tag == SymbolTagId.VariableWild)
                            return true;
                    }
                }

                return false;
            }
        }

        public bool IsRespinTriggered { get { return RespinReelIndexes != null; } }

        public ISlotSymbolInstance[] WinSymbols
        {
            get
            {
                // Built once and cached; duplicates across wins are dropped through the symbol
                // instances' Equals.
                if (_winSymbols == null)
                {
                    var list = new List<ISlotSymbolInstance>(_wins.Length * _outcome.Length);
                    foreach (var win in _wins)
                    {
                        foreach (var symbol in win.WinSymbols)
                        {
                            if (!list.Contains(symbol))
                                list.Add(symbol);
                        }
                    }

                    _winSymbols = list.ToArray();
                }

                return _winSymbols;
            }
        }

        public ISlotWinInfo[] Wins { get { return _wins; } }

        public ISlotWinInfo[] WinsSorted
        {
            get
            {
                if (_winsSorted == null)
                {
                    _winsSorted = _wins.Clone() as ISlotWinInfo[];
                    // order by descending payout first, then by payline
                    Array.Sort(_winsSorted, (x, y) => y.Payout == x.Payout ? (x.Payline == null ? -1 : x.Payline.Id) - (y.Payline == null ? -1 : y.Payline.Id) : y.Payout - x.Payout);
                }

                return _winsSorted;
            }
        }

        /// <summary>
        /// LineWins, ScatterWins and BonusTriggers filter the wins again on every read.
        /// </summary>
        public ISlotWinInfo[] LineWins { get { return _wins.Where(win => win.Payrule.IsLineWin).ToArray(); } }

        public ISlotWinInfo[] ScatterWins { get { return _wins.Where(win => win.Payrule.IsScatterWin).ToArray(); } }

        public ISlotWinInfo[] BonusTriggers { get { return _wins.Where(win => win.Payrule.Type == SlotPayruleTypeId.BonusTrigger).ToArray(); } }

        public ISlotSymbolInstance[] VariableWilds
        {
            get
            {
                // Unlike WinSymbols this list is not cached and is rebuilt on each read.
                var list = new List<ISlotSymbolInstance>(_wins.Length * _outcome.Length);
                foreach (var win in _wins)
                {
                    foreach (var symbol in win.WinSymbols)
                    {
                        if (!list.Contains(symbol) && symbol.Tag == SymbolTagId.VariableWild)
                            list.Add(symbol);
                    }
                }

                return list.ToArray();
            }
        }

        public long Bet { get { return _bet; } }

        /// <summary>
        /// Integer division drops the remainder: a bet of 25 over 20 paylines gives a line bet of
        /// 1. Zero or negative payline counts give 0.
        /// </summary>
        public long LineBet { get { return _config.NumberOfPaylines <= 0 ? 0 : _bet / _config.NumberOfPaylines; } }

        public long TotalWin { get { return _totalWin; } }

        public ISlotWinRollupInfo RollupInfo
        {
            get
            {
                if (_bet > 0)
                {
                    // The win becomes a whole, truncated multiple of the bet: a total of 250 on a
                    // bet of 100 picks the rollup for 2. A zero bet gives null.
                    var multiplier = _totalWin / _bet;
                    return _config.GetWinRollupInfo((int)multiplier);
                }

                return null;
            }
        }

        public ISlotSymbolInstance[] GetAnticipationSymbols()
        {
            // A win qualifies when its payrule is an anticipation trigger or its payout reaches
            // MinAnticipationPayout. No qualifying symbol gives null rather than an empty array.
            var wins = _config.Paytable.GetWins(this, _outcome.Length - 1);
            if (wins.Length > 0) {
                var list = new List<ISlotSymbolInstance>(4);
                foreach (var win in wins) {
                    if (win.Payrule.IsAnticipationTrigger || win.Payout >= _config.MinAnticipationPayout) {
                        foreach (var symbol in win.WinSymbols) {
                            if (!list.Contains(symbol))
                                list.Add(symbol);
                        }
                    }
                }

                if (list.Count > 0)
                    return list.ToArray();
            }

            return null;
        }
        public ISlotSymbolInstance[] GetTeaseSymbols(int reelIndex) {
            bool bonusWin;
            return GetTeaseSymbols(reelIndex, out bonusWin);
        }

        public ISlotSymbolInstance[] GetTeaseSymbols(int reelIndex, out bool bonusWin) {
            // Bonus-trigger wins add all their symbols when the payrule is an anticipation
            // trigger, otherwise only their bonus symbols and none in a respin. Other wins add at
            // most their first wild on reelIndex.
            var wins = _config.Paytable.GetWins(this, reelIndex + 1);
            var teaseBonusWin = false;

            if (wins.Length > 0) {
                var list = new List<ISlotSymbolInstance>(4);
                foreach (var win in wins) {
                    if (win.Payrule.Type == SlotPayruleTypeId.BonusTrigger)
                    {
                        if (win.Payrule.IsAnticipationTrigger)
                        {
                            foreach (var symbol in win.WinSymbols)
                            {
                                if (!list.Contains(symbol))
                                    list.Add(symbol);
                            }
                        }
                        else if (_mode != SlotSpinModeId.Respin)
                        {
                            foreach (var symbol in win.WinSymbols)
                            {
                                if (!list.Contains(symbol) && symbol.IsBonus)
                                    list.Add(symbol);
                            }
                        }

                        // Set for any bonus-trigger win, even one that added no symbol, but
                        // reported only when the list ends non-empty.
                        teaseBonusWin = true;
                    }
                    else
                    {
                        ISlotSymbolInstance wild = null;
                        foreach (var symbol in win.WinSymbols)
                        {
                            if (symbol.IsWild && symbol.ReelIndex == reelIndex)
                            {
                                wild = symbol;
                                break;
                            }
                        }
                        if (wild != null && !list.Contains(wild))
                            list.Add(wild);
                    }
                }

                if (list.Count > 0) {
                    bonusWin = teaseBonusWin;
                    return list.ToArray();
                }
            }

            // No symbols gives null and bonusWin false, whatever triggers were seen.
            bonusWin = false;
            return null;
        }

        public int FreeSpins { get { return _wins.Sum(win => win.FreeSpins); } }

        public ISlotWheelSymbolInstance BonusWheelResult {
            get {
                foreach (var win in _wins) {
                    if (win.BonusWheelResult != null)
                        return win.BonusWheelResult;
                }

                return null;
            }
        }

        public int[] RespinReelIndexes {
            get {
                // Free spins never report respin reels, and a respin only continues them when it
                // paid; the first win carrying respin reels is used.
                if (_mode == SlotSpinModeId.Default || (_mode == SlotSpinModeId.Respin && _totalWin > 0)) {
                    foreach (var win in _wins) {
                        if (win.RespinReelIndexes != null)
                            return win.RespinReelIndexes;
                    }
                }

                return null;
            }
        }

        public SlotSpinModeId SpinMode { get { return _mode; } }

        public ISlotSpinOutcome Outcome { get { return _outcome; } }

        public ISlotField Field { get { return _config; } }

        public override string ToString()
        {
            // The builder is reused across calls, so it is cleared first.
            _text.Length = 0;
            for (var i = 0; i < _wins.Length; i++)
            {
                if (i > 0)
                    _text.Append(',');
                if (_wins[i].Payline != null)
                    _text.Append(_wins[i].Payline.Id);
            }

            var paylines = _text.Length > 0 ? _text.ToString() : "-";
            return string.Format("{{Outcome:{0}, Paylines:{1}, TotalWin:{2}}}", _outcome, paylines, _totalWin);
        }

        #region Private

        static long CalcTotalWin(ISlotWinInfo[] wins, long bet, long lineBet)
        {
            // Line wins pay per line bet, scatter wins per total bet, and any other payrule type
            // or non-positive payout adds nothing. For example a line payout of 10 at line bet 5
            // plus a scatter payout of 2 at bet 100 gives 50 + 200 = 250.
            var totalWin = 0L;
            var totalLineWin = 0L;
            foreach (var win in wins)
            {
                var payout = win.Payout;
                if (payout <= 0)
                    continue;

                if (win.Payrule.IsLineWin)
                    totalLineWin += payout * lineBet;
                else if (win.Payrule.IsScatterWin)
                    totalWin += payout * bet;
            }

            return totalLineWin + totalWin;
        }

        #endregion

        readonly StringBuilder _text = new StringBuilder(16);
        readonly ISlotConfig _config;
        readonly ISlotSpinOutcome _outcome;
        readonly SlotSpinModeId _mode;
        readonly ISlotWinInfo[] _wins;
        readonly long _bet;
        readonly long _totalWin;
        readonly bool _isWin;

        /// <summary>
        /// Lazy caches filled on first read; the wins they derive from never change after
        /// construction.
        /// </summary>
        ISlotSymbolInstance[] _winSymbols;
        ISlotWinInfo[] _winsSorted;
    }
}
