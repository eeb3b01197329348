/*
 * Declares presentation settings: a win level and rollup info picked from a payout, reel and bonus
 * wheel animation parameters, message and highlight timings, timeouts, two byte-array colors and a
 * TryGetText lookup by SlotTextId.
 */
namespace BelriTra
{
	public interface ISlotVisualConfig
	{
		int GetWinLevel(int payout);

		ISlotWinRollupInfo GetWinRollupInfo(int payout);

		ISlotReelVisualConfig ReelParams { get; }

		ISlotWheelVisualConfig BonusWheelParams { get; }

		float ShowMessageTime { get; }

		float ShowAllPaylinesTime { get; }

		float ShowSinglePaylineTime { get; }

		float SymbolBlinkHighlightTime { get; }

		float SymbolBlinkBlackoutTime { get; }

		float FreeSpinTriggerTimeout { get; }

		float AutoSpinTimeout { get; }

		float WinMeterResetTimeout { get; }

		float VariableWildTimeout { get; }

		byte[] MainColor { get; }

		byte[] SecondaryColor { get; }

		bool TryGetText(SlotTextId textId, out string text);
	}
}
