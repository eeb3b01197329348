namespace BelriTra
{
	// contains reel indexes for payline
	public interface ISlotPayline
	{
		// interface properties
		int Id { get; }

		/// <summary>
		/// Holds one row index per reel, from left to right.
		/// </summary>
		int[] Rows { get; }

		// interface methods
		ISlotSymbolInstance[] GetSymbols(ISlotSpinOutcome outcome, int count = 0);

		/// <summary>
		/// Names the outcome from this payline's symbols so that simulation can group equal
		/// outcomes together.
		/// </summary>
		string GetOutcomeName(ISlotSpinOutcome outcome);
	}
}
