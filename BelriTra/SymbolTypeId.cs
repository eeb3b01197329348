/*
 * Declares symbol types: Default (0) or Bonus (1).
 */
namespace BelriTra
{
	public enum SymbolTypeId
	{
		Default = 0,
		Bonus
	}
}
