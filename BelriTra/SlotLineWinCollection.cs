/*
 * Holds the line payrules and picks the single best win among them for one line of symbols. Both
 * GetLineWin overloads and GetWins pass through the private GetWinInfo, which returns the shared
 * NoWin value instead of null, so callers read Payout without a null check.
 */
using System.Collections.Generic;

namespace BelriTra {
	internal class SlotLineWinCollection : SlotPayruleCollection<ISlotLineWin>, ISlotLineWinCollection {
		public SlotLineWinCollection(SlotPaytable paytable)
			: base(paytable) {
		}

		#region ISlotLineWinCollection Members

		public ISlotWinInfo GetLineWin(ISlotPayline payline, ISlotSpinContext context, int reelsCount) {
			var symbols = payline.GetSymbols(context.Outcome, reelsCount);
			return GetWinInfo(symbols, payline, context);
		}

		public ISlotWinInfo GetLineWin(ISlotSymbol[] symbols) {
			// Create instances from symbols.
			var instances = new ISlotSymbolInstance[symbols.Length];
			for (int i = 0; i < instances.Length; i++) {
				// These bare instances carry no payline or context, so the resulting win's Symbols
				// property returns null.
				instances[i] = new SlotSymbolInstance(symbols[i], 0, 0, 0, 0, SymbolTagId.None);
			}

			return GetWinInfo(instances, null, null);
		}

		public override ISlotWinInfo[] GetWins(ISlotSpinContext context, int reelsCount) {
			var wins = new List<ISlotWinInfo>();
			foreach (var payline in context.Field.Paylines) {
				var symbols = payline.GetSymbols(context.Outcome, reelsCount);
				var winInfo = GetWinInfo(symbols, payline, context);
				// Paylines whose best result is NoWin or pays nothing are dropped.
				if (winInfo.Payout > 0) {
					wins.Add(winInfo);
				}
			}
			return wins.ToArray();
		}

		#endregion

		#region SlotPayruleCollection Members

		protected override ISlotLineWin CreatePayrule() {
			return new SlotLineWin(this.Paytable);
		}

		#endregion

		#region Private helpers

		private ISlotWinInfo GetWinInfo(ISlotSymbolInstance[] symbols, ISlotPayline payline, ISlotSpinContext context) {
			var maxWinInfo = SlotWinInfo.NoWin;

			foreach (var rule in this) {
				var winInfo = rule.GetWinInfo(symbols, payline, context);
				if (winInfo != null) {
					// An exact match beats a substituted match whatever the payouts. Between two
					// wins of the same kind the higher payout wins, and on equal payout the
					// earlier rule stays. NoWin is not exact and pays 0, so a substituted win
					// replaces it only if it pays more than 0.
					if (winInfo.IsExactMatch == maxWinInfo.IsExactMatch) {
						if (winInfo.Payout > maxWinInfo.Payout) {
							maxWinInfo = winInfo;
						}
					} else if (winInfo.IsExactMatch) {
						maxWinInfo = winInfo;
					}
				}
			}

			return maxWinInfo;
		}

		#endregion
	}
}
