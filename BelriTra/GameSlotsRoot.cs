/*
 * Static factory through which the library's slot objects are created. CreateGame reads a config
 * and builds the random sources a game needs before handing them to SlotGame. These are one stop
 * generator per reel for each of the two weight sets, optional per-reel multiplier generators and
 * an optional bonus wheel generator. Every generator comes from CreateRng, which rejects null
 * weights.
 */
namespace BelriTra
{
    using System;

    public static class GameSlotsRoot
    {
        public const int Version = 6; // Breaking changes MUST increment this version number

        public static ISlotConfig CreateConfig(IGameConfigParams globalParams = null) { return new SlotConfig(globalParams); }

        public static ISlotPaytable CreatePaytable() { return new SlotPaytable(); }

        public static ISlotSymbolCollection CreateSymbolSet() { return new SlotSymbolCollection(); }

        /// <summary>
        /// Null weights throw at once; an empty array is passed on to SlotRng_Random as given.
        /// </summary>
        public static ISlotRng CreateRng(int[] weights) { return weights == null ? throw new ArgumentNullException("weights") : new SlotRng_Random(weights); }

        public static ISlotGame CreateGame(ISlotConfig config, IMiniGameSummary miniGameSummary = null)
        {
            if (config == null)
                throw new ArgumentNullException("config");

            // Create independent RNG for each reel (using corresponding weights)
            var rng = new ISlotRng[config.NumberOfReels];
            var rng2 = new ISlotRng[config.NumberOfReels];

            var rngVariableMultipliers = new ISlotRng[config.NumberOfReels];
            var rngVariableMultipliers2 = new ISlotRng[config.NumberOfReels];

            // Built only when the config has a bonus wheel; SlotGame treats a null wheel RNG as no
            // wheel and records stop -1.
            var rngWheel = config.BonusWheel != null ? CreateRng(config.BonusWheel.Weights) : null;

            for (var reel = 0; reel < rng.Length; reel++) {
                var reelData = config.Reels[reel];
                var weights_multipliers = reelData.VariableMultiplierWeights;
                var weights_multipliers2 = reelData.VariableMultiplierWeights2;

                // Both weight sets are required: a reel with null Weights2 makes CreateRng throw,
                // so every reel needs second-set weights even if free spins and respins are never
                // played.
                rng[reel] = CreateRng(reelData.Weights);
                rng2[reel] = CreateRng(reelData.Weights2);

                // Reels without multiplier weights, null or empty, keep a null slot in the
                // matching multiplier array.
                if (weights_multipliers != null && weights_multipliers.Length > 0)
                    rngVariableMultipliers[reel] = CreateRng(weights_multipliers);

                if (weights_multipliers2 != null && weights_multipliers2.Length > 0)
                    rngVariableMultipliers2[reel] = CreateRng(weights_multipliers2);
            }

            return new SlotGame(config, miniGameSummary, rng, rng2, rngVariableMultipliers, rngVariableMultipliers2, rngWheel);
        }

        /// <summary>
        /// The post-purchase game gets one RNG over info.Weights together with its multipliers.
        /// </summary>
        public static ISlotPostPurchaseGame CreateGame(IStorePostPurchaseInfo info) { return new SlotPostPurchaseGame(CreateRng(info.Weights), info.Multipliers); }

        public static ISlotSimulationTest CreateSimulationTest(ISlotGame game)
        {
            if (game == null)
                throw new ArgumentNullException("game");

            return new SlotSimulationTest(game);
        }
    }
}
