/*
 * Declares the wild multiplier modes read through the paytable's WildMode, with Default as zero.
 */
namespace BelriTra
{
	public enum WildMultiplierModeId
	{
		Default = 0,
		Multiplier,
		MultiplierAdditive,
		MultiplierHighest
	}
}
