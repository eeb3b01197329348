/*
 * Flag values for reel stop animations, where the anticipation, tease and win bits combine; the
 * second block of names reuses these same values.
 */
using System;

namespace BelriTra
{
    [Flags]
    public enum ReelStopAnimationId
    {
        Default = 0,
        Anticipation = 1 << 0,
        Tease = 1 << 4,
        /// <summary>
        /// TeaseSpecial is 16 | 32 = 48, so HasFlag(Tease) is also true for it.
        /// </summary>
        TeaseSpecial = Tease | (1 << 5),
        Win = 1 << 8,
        BonusWin = Win | (1 << 9),
        AnticipationWin = Anticipation | (1 << 8),
        /// <summary>
        /// Bits 0, 8 and 9 give 1 + 256 + 512 = 769, the same value as AnticipationWin | BonusWin.
        /// </summary>
        AnticipationBonusWin = Anticipation | (1 << 8) | (1 << 9),

        // The names AnticipationPhase picks, by the look each one stands for.
        None = Default,
        Stop = Tease,
        StopNormal = Tease,
        StopBonus = TeaseSpecial,
        StopBonusNormal = TeaseSpecial,
        NoTease = Anticipation,
        StopSymbolLate = AnticipationWin,
        StopBonusSymbolLate = AnticipationBonusWin,
        StopBonusLateSlow = AnticipationBonusWin,
    }
}
