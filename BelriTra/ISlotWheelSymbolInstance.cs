/*
 * Declares a weighed bonus-wheel entry with an index and payout, comparable through IEquatable.
 */
using System;

namespace BelriTra
{
	public interface ISlotWheelSymbolInstance : ISlotWeighedItem, IEquatable<ISlotWheelSymbolInstance>
	{
		int Index { get; }

		int Payout { get; }
	}
}
