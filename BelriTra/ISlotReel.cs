/*
 * Declares one reel as a read-only list of symbol instances, with row and stop counts, two weight
 * arrays, a color, and weighted variable-wild multipliers.
 */
using PrineFen.Foundation;

namespace BelriTra
{
	public interface ISlotReel : IReadOnlyList<ISlotSymbolInstance>
	{
		// interface methods
		int GetNudgedIndex(int symbolIndex);

		/// <summary>
		/// Row lookups take both a row index and a symbol index rather than a single position.
		/// </summary>
		ISlotSymbolInstance GetSymbolForRow(int rowIndex, int symbolIndex);

		int GetSymbolIndexForRow(int rowIndex, int symbolIndex);

		int GetRawSymbolIndex(int symbolIndex);

		// interface properties
		int Index { get; }

		int StopRow { get; }

		int NumberOfRows { get; }

		int NumberOfStops { get; }

		int[] Weights { get; }

		int[] Weights2 { get; }

		byte[] Color { get; }


		ISlotVariableWildInfo[] VariableMultipliers { get; }

		int[] VariableMultiplierWeights { get; }

		int[] VariableMultiplierWeights2 { get; }
	}
}
