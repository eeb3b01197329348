/*
 * Declares spin modes; Basic and Normal alias Default (0), and Bonus aliases FreeSpin (2).
 */
namespace BelriTra
{
	public enum SlotSpinModeId
	{
		Default = 0,
		Respin,
		FreeSpin,
		ClassicBonus,
		FreeSpinRespin,
		Basic = Default,
		Normal = Default,
		Bonus = FreeSpin
	}
}
