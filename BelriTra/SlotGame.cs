/*
 * Holds a game's config and random sources and turns spin requests into outcomes and evaluated
 * results. The public Spin validates the request and picks the reel and multiplier RNG set for the
 * mode. The private Spin then draws or takes the reel stops, draws variable-wild multipliers and a
 * wheel stop, and builds a SlotSpinOutcome. Each outcome becomes the last outcome, which a later
 * respin reads to keep its locked reels in place, so respins depend on the order of calls.
 */
namespace BelriTra {
    using System;

    class SlotGame : ISlotGame
    {
        public SlotGame(ISlotConfig config, IMiniGameSummary gameSummary, ISlotRng[] rng, ISlotRng[] rng2, ISlotRng[] rngVariableMultipliers, ISlotRng[] rngVariableMultipliers2, ISlotRng bonusWheelRng)
        {
            _config = config;
            _gameSummary = gameSummary;
            _rng = rng;
            _rng2 = rng2;

            _rngVariableMultipliers = rngVariableMultipliers;
            _rngVariableMultipliers2 = rngVariableMultipliers2;

            _rngBonusWheel = bonusWheelRng;

            // A default spin is made at construction so that LastOutcome, and the stops a first
            // respin copies, are never null; it draws from the first RNG set and so advances those
            // generators.
            _lastOutcome = Spin(new SpinParams(), rng, rngVariableMultipliers, false);
        }

        public int Id { get { return _gameSummary == null ? 0 : _gameSummary.Id; } }

        public string Name { get { return _config.Name; } }

        public ISlotConfig Config { get { return _config; } }

        public IMiniGameSummary Summary { get { return _gameSummary; } }

        public ISlotSpinOutcome LastOutcome { get { return _lastOutcome; } }

        public ISlotSpinResults Spin(SpinParams spinParams, SlotSpinModeId mode)
        {
            if (spinParams == null)
                throw new ArgumentNullException("spinParams");

            // Null StopIndexes asks for random stops; a supplied array must hold exactly one stop
            // per reel.
            if (spinParams.StopIndexes != null && spinParams.StopIndexes.Length != _config.NumberOfReels)
                throw new ArgumentException("Invalid array length", "StopIndexes");

            if (spinParams.Bet < 0)
                throw new ArgumentException("Invalid bet value", "spinParams");

            SlotSpinOutcome outcome;

            // Free spins and respins both draw from the second RNG set; only Respin passes the
            // flag that keeps locked reels.
            if (mode == SlotSpinModeId.FreeSpin)
                outcome = Spin(spinParams, _rng2, _rngVariableMultipliers2, false);
            else if (mode == SlotSpinModeId.Respin)
                outcome = Spin(spinParams, _rng2, _rngVariableMultipliers2, true);
            else
                outcome = Spin(spinParams, _rng, _rngVariableMultipliers, false);
            // Every mode, free spins included, replaces the outcome a later respin builds on.
            _lastOutcome = outcome;

            return new SlotSpinResults(_config, outcome, mode, spinParams.Bet);
        }

        SlotSpinOutcome Spin(SpinParams spinParams, ISlotRng[] rng, ISlotRng[] variableWildRng, bool respin)
        {
            // Variable-wild multipliers are drawn anew on every spin, even when the caller gives
            // the stops.
            var overrides = new SlotSymbolOverrides(_config.Reels, variableWildRng);
            var stopPos = spinParams.StopIndexes;
            var stopPosManual = false;
            // A wheel stop is drawn on each spin whenever a wheel RNG exists; -1 marks that no
            // wheel is configured.
            var wheelPos = _rngBonusWheel == null ? -1 : _rngBonusWheel.NextStop();
            if (stopPos == null)
            {
                stopPos = new int[_config.NumberOfReels];
                // Every reel is drawn first, locked ones included, so each spin consumes one stop
                // per reel whatever the locks.
                for (var i = 0; i < stopPos.Length; i++)
                    stopPos[i] = rng[i].NextStop();
                if (respin && spinParams.RespinReelsLocked != null) {
                    // If it's a respin pick the reel stops randomly for positions which respin is executed
                    // while preserving previously determined stop indexes for positions which have been locked
                    foreach (var reel in spinParams.RespinReelsLocked)
                        stopPos[reel] = _lastOutcome.ReelStopsRaw[reel];
                }
            }
            else
                stopPosManual = true;

            return new SlotSpinOutcome(_config, stopPos, wheelPos, overrides, stopPosManual);
        }

        readonly ISlotConfig _config;
        readonly IMiniGameSummary _gameSummary;
        readonly ISlotRng[] _rng; // 1 RNG per reel
        readonly ISlotRng[] _rng2; // 1 RNG per reel
        readonly ISlotRng[] _rngVariableMultipliers; // 1 RNG per reel (May be NULL)
        readonly ISlotRng[] _rngVariableMultipliers2; // 1 RNG per reel (May be NULL)
        readonly ISlotRng _rngBonusWheel; // bonus wheel RNG (May be NULL)

        /// <summary>
        /// Replaced by every spin, including the one made in the constructor.
        /// </summary>
        SlotSpinOutcome _lastOutcome;
    }
}
