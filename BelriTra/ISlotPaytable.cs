using PrineFen.Foundation;

namespace BelriTra
{
	/// <summary>
	/// Collects every payrule and also files them by type into separate lists for fast lookup.
	/// </summary>
	public interface ISlotPaytable : IReadOnlyCollection<ISlotPayrule>, ISlotPayCalculator
	{
		// interface methods
		ISlotPayrule[] ToArrayForPaytable();

		void Clear();

		// interface properties
		WildMultiplierModeId WildMode { get; }

		// special structures for quick access
		ISlotLineWinCollection LineWins { get; }

		ISlotScatterWinCollection ScatterWins { get; }

		ISlotBonusTriggerCollection BonusTriggers { get; }
	}
}
