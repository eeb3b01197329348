/*
 * Defines a timed credit bonus, hourly or daily, that callers check through IsAvailable or
 * TimeToWait and then take with Collect; the Collected event reports the bonus type and amount.
 */
using System;

namespace BelriTra
{
    public class BonusCreditsEventArgs : EventArgs
    {
        public BonusCreditsTypeId BonusType { get; internal set; }
        public long BonusCredits { get; internal set; }
    }

    public enum BonusCreditsTypeId
    {
        Hourly,
        Daily
    }

    public interface IBonusCredits
    {
        event EventHandler<BonusCreditsEventArgs> Collected;

        bool IsAvailable { get; }
        TimeSpan TimeToWait { get; }
        BonusCreditsTypeId Type { get; }
        int BonusMultiplier { get; }

        long GetCredits();
        long Collect();
        void Reset();
    }
}
