/*
 * Holds the running totals for one first-payline outcome name: the symbols shown, credits bet and
 * won, and hit count. The setters are internal so SlotSimulationResults can accumulate them.
 */
namespace BelriTra
{
    internal class SlotSimulationOutcome : ISlotSimulationOutcome
    {
        public SlotSimulationOutcome(string name, ISlotSymbol[] symbols)
        {
            Name = name;
            SymbolsAtFirstPayline = symbols;
        }

        public string Name { get; }

        public ISlotSymbol[] SymbolsAtFirstPayline { get;  }
        
        public long CreditsBet
        {
            get;
            internal set;
        }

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
