/*
 * Declares an enumerable set of paylines with a count and lookup by payline id, through both an
 * indexer and GetPaylineById.
 */
using System.Collections.Generic;

namespace BelriTra
{
	public interface ISlotPaylineCollection : IEnumerable<ISlotPayline>
	{
		// interface properties
		int Count { get; }

		// indexers
		ISlotPayline this[int paylineId] { get; }

		// interface methods
		ISlotPayline GetPaylineById(int paylineId);
	}
}
