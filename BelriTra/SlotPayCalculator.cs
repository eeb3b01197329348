/*
 * Base for objects that compute the wins of a spin; GetWinSymbols derives the distinct symbols
 * taking part in any win from whatever GetWins returns.
 */
using System;
using System.Collections.Generic;

namespace BelriTra {
	internal abstract class SlotPayCalculator : ISlotPayCalculator {
		#region ISlotPayCalculator Members

		public abstract ISlotWinInfo[] GetWins(ISlotSpinContext context, int reelsCount);

		public virtual ISlotSymbolInstance[] GetWinSymbols(ISlotSpinContext context, int reelsCount) {
			var wins = GetWins(context, reelsCount);

			var collected = new List<ISlotSymbolInstance>(wins.Length * context.Field.NumberOfReels);
			foreach (var win in wins) {
				foreach (var symbol in win.WinSymbols) {
					// A symbol belonging to several wins is listed once, in first-seen order.
					if (!collected.Contains(symbol)) {
						collected.Add(symbol);
					}
				}
			}
			return collected.ToArray();
		}

		#endregion
	}
}
