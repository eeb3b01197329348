/*
 * Declares payrule tags, with None as zero and so the default value.
 */
namespace BelriTra
{
	public enum SlotPayruleTagId
	{
		None = 0,
		PaytableOnly,
		HideInPaytable
	}
}
