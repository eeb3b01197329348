/*
 * Carries one spin request: the bet, optional fixed reel stops (null draws them at random) and,
 * for respins, the reel indexes kept from the previous outcome.
 */
namespace BelriTra {
    public sealed class SpinParams
    {
        public long Bet { get; set; }

        public int[] StopIndexes { get; set; }

        public int[] RespinReelsLocked { get; set; }
    }
}
