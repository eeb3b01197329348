/*
 * Describes how a win is rolled up: payout, duration, level, animation and sound; Default is one
 * shared instance with every value at its default.
 */
namespace BelriTra {
    class SlotWinRollupFrame : ISlotWinRollupInfo
    {
        public static ISlotWinRollupInfo Default { get; private set; } = new SlotWinRollupFrame();

        public int Payout { get; set; }

        public float Time { get; internal set; }

        public int Level { get; internal set; }

        public WinRollupAnimationId Animation { get; internal set; }

        public WinRollupSoundId Sound { get; internal set; }
   }
}
