namespace BelriTra
{
	/// <summary>
	/// Shared by a single payrule, a collection of rules and the whole paytable, so wins can be
	/// worked out at any of these levels.
	/// </summary>
	public interface ISlotPayCalculator
	{
		// interface methods
		// total win calculation
		ISlotWinInfo[] GetWins(ISlotSpinContext context, int reelsCount = 0);

		/// <summary>
		/// A reelsCount of 0 means every reel; a smaller count checks only the first reels, as
		/// anticipation does before all reels stop.
		/// </summary>
		ISlotSymbolInstance[] GetWinSymbols(ISlotSpinContext context, int reelsCount = 0);
	}
}
