/*
 * Declares the totals of a simulation run: its settings, spin and bonus-spin counts, credits in
 * and out, return-to-player and plays per hit as floats, and arrays of wins, outcomes and payrule
 * statistics.
 */
namespace BelriTra
{
	public interface ISlotSimulationResults
	{
		SimulationSettings Settings { get; }

		int TotalSpins { get; }

		int TotalBonusSpins { get; }

		long TotalBonusSpinsCreditsOut { get; }

		long TotalCreditsOut { get; }

		long TotalCreditsIn { get; }

		float TotalReturnToPlayer { get; }

		float TotalBonusSpinsReturnToPlayer { get; }

		float PlaysPerHit { get; }

		ISlotSpinResults[] Wins { get; }

		ISlotSimulationOutcome[] Outcomes { get; }

		ISlotSimulationPayruleStatistics[] Payrules { get; }
	}
}
