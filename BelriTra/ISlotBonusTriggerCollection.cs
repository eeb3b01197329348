/*
 * Declares the bonus-trigger payrule collection, which adds separate enumerations of its
 * line-based and scatter-based triggers.
 */
using System.Collections.Generic;

namespace BelriTra
{
	public interface ISlotBonusTriggerCollection : ISlotPayruleCollection<ISlotBonusTrigger>
	{
		// interface properties
		IEnumerable<ISlotBonusTrigger> LineWins { get; }

		IEnumerable<ISlotBonusTrigger> ScatterWins { get; }
	}
}
