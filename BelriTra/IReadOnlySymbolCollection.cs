/*
 * Declares a read-only, enumerable set of slot symbols with a count, looked up by name through an
 * indexer, GetSymbol or two GetSymbols overloads.
 */
using System.Collections.Generic;

namespace BelriTra
{
	public interface IReadOnlySymbolCollection : IEnumerable<ISlotSymbol>
	{
		// properties
		int Count { get; }

		// indexers
		ISlotSymbol this[string symbolName] { get; }

		// methods
		ISlotSymbol GetSymbol(string name);

		ISlotSymbol[] GetSymbols(string[] names, bool checkSymbolFamilies = false);

		ISlotSymbol[] GetSymbols(string name, bool checkSymbolName = true);
	}
}
