/*
 * Holds the options of one simulation run: the trial count, the bet per trial and which statistics
 * to gather.
 */
namespace BelriTra {
    public sealed class SimulationSettings
    {
        public int NumberOfTrials { get; set; }

        public long Bet { get; set; }

        public bool WinStatistics { get; set; }

        public bool OutcomeStatistics { get; set; }

        public bool PayruleStatistics { get; set; }
    }
}
