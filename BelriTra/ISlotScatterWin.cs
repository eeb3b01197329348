/*
 * Declares a scatter-win payrule whose GetPayout turns a symbol array into a long payout.
 */
namespace BelriTra
{
	public interface ISlotScatterWin : ISlotPayrule
	{
		// interface methods
		long GetPayout(ISlotSymbol[] symbols);
	}
}
