/*
 * Reel phase values; None is 3, so an unset ReelPhase reads 0 and matches no member.
 */
namespace BelriTra
{
    internal enum EReelPhase
    {
        Spin = 1,
        Stop = 2,
        None = 3
    }
}
