/*
 * Declares text keys for free-spin and respin messages, and the ids of optional slot features.
 */
namespace BelriTra
{
	public enum SlotTextId
	{
		FreeSpinsTriggered = 0,
		FreeSpinsRetriggered,
		FreeSpinsComplete,
		FreeSpinsCompleteWin,

		RespinTriggered,
		RespinLimitTriggered,
		RespinComplete,
		RespinCompleteWin,

		/// <summary>
		/// Aliases reuse existing values: FreeSpinsCompleted is 3, the same as
		/// FreeSpinsCompleteWin, and FreeSpinsNoWin is 2.
		/// </summary>
		FreeSpinsCompleted = FreeSpinsCompleteWin,
		FreeSpinsNoWin = FreeSpinsComplete,
		RespinCompleted = RespinCompleteWin,
		RespinNoWin = RespinComplete
	}
	
	public enum SlotFeatureId
	{
		Nudges = 0,
		BetLevels,
		FreeSpins,
		BonusWheel,
		VariableWild,
		Respin,
		Progressive
	}
}
