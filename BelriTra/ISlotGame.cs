/*
 * Declares a slot game whose Spin takes SpinParams and a mode that defaults to Default, alongside
 * its id, name, config, summary and last outcome.
 */
using PrineFen.Foundation;

namespace BelriTra
{
	public interface ISlotGame
	{
		ISlotSpinResults Spin(SpinParams spinParams, SlotSpinModeId mode = SlotSpinModeId.Default);

		int Id { get; }

		string Name { get; }

		ISlotConfig Config { get; }

		IMiniGameSummary Summary { get; }

		ISlotSpinOutcome LastOutcome { get; }
	}
}
