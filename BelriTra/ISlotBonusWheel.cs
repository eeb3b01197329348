/*
 * Declares a bonus wheel as a read-only list of wheel symbols, with a stop count and two weight
 * arrays.
 */
using PrineFen.Foundation;

namespace BelriTra
{
	public interface ISlotBonusWheel : IReadOnlyList<ISlotWheelSymbolInstance>
	{
		int NumberOfStops { get; }

		int[] Weights { get; }

		int[] Weights2 { get; }
	}
}
