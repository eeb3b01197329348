using PrineFen.Foundation;

namespace BelriTra
{
	/// <summary>
	/// Groups simulated spins that have the same outcome name.
	/// </summary>
	public interface ISlotSimulationOutcome
	{
		string Name { get; }

		ISlotSymbol[] SymbolsAtFirstPayline { get; }

		// joint performance over all results (for statistics)
		long CreditsBet { get; }

		long CreditsWon { get; }

		int HitCount { get; }
	}
}
