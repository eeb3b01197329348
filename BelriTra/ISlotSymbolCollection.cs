/*
 * Declares the editable symbol collection, where Add takes a name and an optional family, plus
 * Clear.
 */
using PrineFen.Foundation;

namespace BelriTra
{
	public interface ISlotSymbolCollection : IReadOnlySymbolCollection
	{
		// interface methods
		ISlotSymbol Add(string name, string family = null);
		
		void Clear();
	}
}
