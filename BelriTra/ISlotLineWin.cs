/*
 * Declares a line-win payrule that builds win info from a symbol array, with an optional payline
 * and spin context.
 */
namespace BelriTra
{
	public interface ISlotLineWin : ISlotPayrule
	{
		// interface methods
		ISlotWinInfo GetWinInfo(ISlotSymbolInstance[] symbols, ISlotPayline payline = null, ISlotSpinContext context = null);
	}
}
