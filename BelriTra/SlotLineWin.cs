/*
 * Evaluates line payrules against the symbols on paylines. The static GetWinInfo overloads are
 * shared helpers that bonus triggers also call: one checks a given symbol array, the other walks
 * every payline of the field and collects the non-null wins. Sequence mode needs the pattern to
 * match from the first reel onward, while Any mode needs every pattern symbol found somewhere on
 * the line in any order. Both modes multiply the positive substitution results into a wild
 * multiplier that scales the payout.
 */
using System;
using System.Collections.Generic;

namespace BelriTra {
	internal class SlotLineWin : SlotPayrule, ISlotLineWin {
		public SlotLineWin(SlotPaytable paytable)
			: base(paytable, SlotPayruleTypeId.LineWin) {
		}

		#region Win calulation helpers

		public static SlotWinInfo GetWinInfo(ISlotPayrule rule, ISlotSymbolInstance[] symbols, ISlotPayline payline, ISlotSpinContext context) {
			// No win.
			if (symbols == null || symbols.Length == 0) {
				return null;
			}

			// Rules not flagged for the win calculator yield no win through this overload.
			if (rule.ProcessInWinCalculator) {
				if (rule.EvalMode == SlotPayruleEvalModeId.Any) {
					return GetWin_Any(rule, symbols, payline, context);
				} else {
					return GetWin_Sequence(rule, symbols, payline, context);
				}
			}

			return null;
		}

		public static SlotWinInfo[] GetWinInfo(ISlotPayrule rule, ISlotSpinContext context, int reelsCount) {
			var field = context.Field;
			var outcome = context.Outcome;
			var wins = new List<SlotWinInfo>();

			if (rule.EvalMode == SlotPayruleEvalModeId.Any) {
				foreach (var payline in field.Paylines) {
					var symbols = payline.GetSymbols(outcome, reelsCount);
					var winInfo = GetWin_Any(rule, symbols, payline, context);
					if (winInfo != null) {
						wins.Add(winInfo);
					}
				}
			} else {
				foreach (var payline in field.Paylines) {
					var symbols = payline.GetSymbols(outcome, reelsCount);
					var winInfo = GetWin_Sequence(rule, symbols, payline, context);
					if (winInfo != null) {
						wins.Add(winInfo);
					}
				}
			}

			// Returns null rather than an empty array when no payline wins, so callers test for
			// null.
			if (wins.Count > 0) {
				return wins.ToArray();
			}

			return null;
		}

		#endregion

		#region ISlotLineWin Members

		public ISlotWinInfo GetWinInfo(ISlotSymbolInstance[] symbols, ISlotPayline payline, ISlotSpinContext context) {
			return GetWinInfo(this, symbols, payline, context);
		}

		public override bool IsLineWin {
			get { return true; }
		}

		public override bool IsScatterWin {
			get { return false; }
		}

		protected override ISlotWinInfo[] GetWinsInternal(ISlotSpinContext context, int reelsCount) {
			return GetWinInfo(this, context, reelsCount);
		}

		#endregion

		#region Private helpers

		private static SlotWinInfo GetWin_Sequence(ISlotPayrule rule,
			ISlotSymbolInstance[] symbols, ISlotPayline payline, ISlotSpinContext context) {

			int winSize = 0;
			int numberOfExactMatches = 0;
			int wildMultiplier = 1;

			// n is the shorter of line and pattern: a 3-symbol pattern on a 5-symbol line checks
			// reels 0 to 2 only, and a match there wins whatever reels 3 and 4 hold.
			int n = Math.Min(symbols.Length, rule.SymbolPattern.Length);
			for (int i = 0; i < n; i++) {
				bool exactMatch;
				int result = symbols[i].Substitute(rule.SymbolPattern[i], out exactMatch);
				// Zero or less means this line symbol cannot stand for the pattern symbol and ends
				// the run; a positive result multiplies the wild multiplier.
				if (result <= 0) {
					break;
				}

				wildMultiplier *= result;

				winSize++;
				if (exactMatch) {
					numberOfExactMatches++;
				}
			}

			// Win has to at least be a match as large as the winning size.
			if (winSize == n) {
				var winSymbols = new ISlotSymbolInstance[winSize];
				for (int i = 0; i < winSymbols.Length; i++) {
					winSymbols[i] = symbols[i];
				}
				// IsExactMatch is compared with the whole line length, so in the 3-of-5 case it
				// stays false even when all three symbols match exactly.
				return new SlotWinInfo(rule, payline, context, wildMultiplier) {
					WinSymbols = winSymbols, IsExactMatch = (numberOfExactMatches == symbols.Length)
				};
			} else {
				return null;
			}
		}

		private static SlotWinInfo GetWin_Any(ISlotPayrule rule,
			ISlotSymbolInstance[] symbols, ISlotPayline payline, ISlotSpinContext context) {

			List<ISlotSymbolInstance> collectedSymbols = null;
			// Working copy of the pattern; each matched entry is removed, so a pattern symbol
			// listed twice needs two matching line symbols.
			var remainingRuleSymbols = new List<string>(rule.SymbolPattern);

			int numberOfExactMatches = 0;
			int wildMultiplier = 1;

			for (int i = 0; i < symbols.Length; i++) {
				var symbol = symbols[i];
				string collectedRuleSymbol = null;
				// Each line symbol takes the first remaining pattern symbol it can substitute and
				// matches at most one.
				foreach (var ruleSymbol in remainingRuleSymbols) {
					bool exactMatch;
					int result = symbol.Substitute(ruleSymbol, out exactMatch);
					if (result > 0) {
						wildMultiplier *= result;
						collectedRuleSymbol = ruleSymbol;

						if (exactMatch) {
							numberOfExactMatches++;
						}
						break;
					}
				}

				if (collectedRuleSymbol != null) {
					if (collectedSymbols == null) {
						collectedSymbols = new List<ISlotSymbolInstance>(symbols.Length);
					}
					collectedSymbols.Add(symbols[i]);
					remainingRuleSymbols.Remove(collectedRuleSymbol);
				}
			}

			// All symbols from rule has been found ?
			if (remainingRuleSymbols.Count == 0) {
				// Line symbols that matched nothing are left out of WinSymbols.
				var winSymbols = new ISlotSymbolInstance[collectedSymbols.Count];
				for (int i = 0; i < winSymbols.Length; i++) {
					winSymbols[i] = collectedSymbols[i];
				}
				return new SlotWinInfo(rule, payline, context, wildMultiplier) {
					WinSymbols = winSymbols, IsExactMatch = (numberOfExactMatches == symbols.Length)
				};
			}

			return null;
		}

		#endregion
	}
}
