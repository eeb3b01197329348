/*
 * Declares a symbol with a parent collection, family, type, payout, priority and substitute list;
 * it tests and scores substitution for another symbol or a name, and the pattern overload also
 * reports an exact match.
 */
using System;

namespace BelriTra
{
	public interface ISlotSymbol : IEquatable<ISlotSymbol>
	{
		// interface methods
		bool CanSubstituteFor(ISlotSymbol symbol);

		bool CanSubstituteFor(string symbolName);

		int Substitute(string pattern, out bool exactMatch);

		int Substitute(ISlotSymbol symbol);


		// interface properties
		IReadOnlySymbolCollection ParentCollection { get; }

		string Name { get; }

		string Family { get; }

		SymbolTypeId Type { get; set; }

		int Payout { get; set; }

		int Priority { get; set; }

		string[] SubstituteList { get; set; }

		bool IsBlank { get; }

		bool IsWild { get; }

		bool IsBonus { get; }
	}
}
