namespace BelriTra
{
	// a slot field definition 
	// define the number of reels and paylines
	public interface ISlotField
	{
		// interface properties
		int NumberOfRows { get; }

		/// <summary>
		/// Reels run across as columns and rows run down, so one cell is addressed by reel and row.
		/// </summary>
		int NumberOfReels { get; }

		int NumberOfPaylines { get; }

		ISlotPaylineCollection Paylines { get; }
	}
}
