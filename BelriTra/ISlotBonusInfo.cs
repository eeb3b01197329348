namespace BelriTra
{
	// for free spins and respins
	public interface ISlotBonusInfo
	{
		/// <summary>
		/// A spin or win may grant free spins, a bonus wheel stop, respins of chosen reels, or any
		/// mix of these.
		/// </summary>
		int FreeSpins { get; }

		ISlotWheelSymbolInstance BonusWheelResult { get; }

		/// <summary>
		/// Holds reel indexes, not row or stop positions.
		/// </summary>
		int[] RespinReelIndexes { get; }
	}
}
