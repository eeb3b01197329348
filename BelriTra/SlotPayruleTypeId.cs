/*
 * Declares the three payrule kinds, with LineWin as zero and so the default value.
 */
namespace BelriTra
{
	public enum SlotPayruleTypeId
	{
		LineWin = 0,
		ScatterWin,
		BonusTrigger
	}
}
