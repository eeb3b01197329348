/*
 * Declares a bonus-triggering payrule with line and scatter flags, a bonus size, a bonus symbol
 * and a SlotBonusTypeId.
 */
namespace BelriTra
{
	public interface ISlotBonusTrigger : ISlotPayrule
	{
		bool IsLine { get; set; }

		bool IsScatter { get; set; }

		int BonusSize { get; set; }

		string BonusSymbol { get; }

		// interface properties
		SlotBonusTypeId BonusType { get; set; }
	}
}
