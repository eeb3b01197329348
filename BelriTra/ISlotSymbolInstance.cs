/*
 * Declares a symbol placed on a reel: a weighed symbol with a pattern, reel index, index and tag.
 */
using System;

namespace BelriTra
{
	public interface ISlotSymbolInstance : ISlotSymbol, IEquatable<ISlotSymbol>, ISlotWeighedItem, IEquatable<ISlotSymbolInstance>
	{
		// interface properties
		ISlotSymbol Pattern { get; }

		int ReelIndex { get; }

		int Index { get; }

		SymbolTagId Tag { get; }
	}
}
