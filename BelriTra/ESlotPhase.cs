/*
 * Slot phase values, with None as zero so unset fields read None.
 */
namespace BelriTra
{
    internal enum ESlotPhase
    {
        None = 0,
        Pause = 1,
        Accelerate = 2,
        Spin = 3,
        StopAllReels = 4,
        StopByOne = 5,
        Nudge = 6
    }
}
