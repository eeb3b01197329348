/*
 * Declares a read-only collection of override symbol instances, looked up by SymbolTagId or by a
 * given symbol instance.
 */
using PrineFen.Foundation;

namespace BelriTra
{
	public interface ISlotSymbolOverrides : IReadOnlyCollection<ISlotSymbolInstance>
	{
		// interface methods
		ISlotSymbolInstance[] GetOverrides(SymbolTagId tag);

		ISlotSymbolInstance GetOverride(ISlotSymbolInstance symbol);

		bool ContainsOverrideFor(ISlotSymbolInstance symbol);
	}
}
