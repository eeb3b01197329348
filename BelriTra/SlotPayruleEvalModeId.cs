/*
 * Declares payrule evaluation modes, with Sequence as zero and so the default value.
 */
namespace BelriTra
{
	public enum SlotPayruleEvalModeId
	{
		Sequence = 0,
		Any
	}
}
