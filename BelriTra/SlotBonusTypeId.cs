/*
 * Declares the bonus kinds a bonus trigger can start, with FreeSpins as zero.
 */
namespace BelriTra
{
	public enum SlotBonusTypeId
	{
		FreeSpins = 0,
		Respin,
		BonusWheel
	}
}
