/*
 * Holds the running credits won and hit count for one pay rule, accumulated by
 * SlotSimulationResults through the internal setters.
 */
namespace BelriTra
{
    internal class SlotSimulationPayruleStatistics : ISlotSimulationPayruleStatistics
    {
        public SlotSimulationPayruleStatistics(ISlotPayrule rule)
        {
            Payrule = rule;
        }

        public ISlotPayrule Payrule { get;  }

        public long CreditsWon
        {
            get;
            internal set;
        }

        public int HitCount
        {
            get;
            internal set;
        }
    }
}
