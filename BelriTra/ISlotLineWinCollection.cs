/*
 * Declares the line-win payrule collection, which finds a line win either from a payline and spin
 * context or from a bare symbol array.
 */
namespace BelriTra
{
	public interface ISlotLineWinCollection : ISlotPayruleCollection<ISlotLineWin>
	{
		// interface methods
		ISlotWinInfo GetLineWin(ISlotPayline payline, ISlotSpinContext context, int reelsCount = 0);

		ISlotWinInfo GetLineWin(ISlotSymbol[] symbols);
	}
}
