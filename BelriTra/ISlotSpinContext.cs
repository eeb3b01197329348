namespace BelriTra
{
	// parameters for each spin
	public interface ISlotSpinContext
	{
		SlotSpinModeId SpinMode { get; }

		ISlotSpinOutcome Outcome { get; }

		ISlotField Field { get; }
	}
}
