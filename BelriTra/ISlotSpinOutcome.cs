/*
 * Declares one spin's stops and the symbols they show, with initial and current stop arrays,
 * symbol overrides, a bonus wheel stop and value equality through IEquatable. Symbols are read per
 * row, per reel, for a reel count or at one reel and row, and their names per row or row set.
 */
using System;
using PrineFen.Foundation;

namespace BelriTra
{
	public interface ISlotSpinOutcome : IEquatable<ISlotSpinOutcome>
	{
		int Length { get; }

		int[] ReelStopsInitial { get; }

		int[] ReelStops { get; }

		ISlotSymbolInstance[] ReelStopSymbols { get; }
		
		ISlotSymbolOverrides SymbolOverrides { get; }

		ISlotWheelSymbolInstance BonusWheelStopSymbol { get; }
		

		ISlotSymbolInstance[] GetSymbols(int[] rowIndexes, int count = 0);

		ISlotSymbolInstance[] GetSymbolsForRow(int rowIndex);

		ISlotSymbolInstance[] GetSymbolsForReel(int reelIndex);

		ISlotSymbolInstance[] GetSymbolsForReels(int reelsCount = 0);

		ISlotSymbolInstance GetSymbol(int reelIndex, int rowIndex);


		string GetSymbolNames(int[] rowIndexes);

		string GetSymbolNames(int rowIndex);
	}
}
