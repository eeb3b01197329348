using System.Collections.Generic;
using PrineFen.Foundation;

namespace BelriTra
{
	class SlotScatterWin : SlotPayrule, ISlotScatterWin
	{
		public SlotScatterWin(SlotPaytable paytable)
			: base(paytable, SlotPayruleTypeId.ScatterWin)
		{
		}

		/// <summary>
		/// Takes at most the first matching row on each reel. Each reel is checked against the next
		/// unfilled pattern position.
		/// </summary>
		public static SlotWinInfo GetWinInfo(ISlotPayrule rule, ISlotSpinContext context, int reelsCount)
		{
			List<ISlotSymbolInstance> symbolList = new List<ISlotSymbolInstance>(reelsCount);

			int numberOfSymbols = 0;
			int numberOfExactMatches = 0;
			int wildMultiplier = 1;
			bool exactMatch = false;
			int minNumberOfSymbols;

			// start with the slot pattern, and work back by the number of reels that don't participate in this rule
			var nReelsNotInPattern = context.Field.NumberOfReels - reelsCount;
			// A pattern of 5 on a 5-reel field checked over 3 reels needs at least 3 matches.
			minNumberOfSymbols = rule.SymbolPattern.Length - nReelsNotInPattern;

			// there must be at least one matching symbol
			if (minNumberOfSymbols < 1) minNumberOfSymbols = 1;

			// The loop stops once the pattern is full, so the pattern index never runs past its
			// end.
			for (int x = 0; x < reelsCount; x++)
			{
				foreach (ISlotSymbolInstance symbol in context.Outcome.GetSymbolsForReel(x))
				{
					int matches = symbol.Substitute(rule.SymbolPattern[numberOfSymbols], out exactMatch);
					if (matches > 0)
					{
						// Match counts multiply, so matches of 2 and 3 give 6.
						wildMultiplier *= matches;
						numberOfSymbols++;

						symbolList.Add(symbol);
						// Only a match with exactMatch set is counted toward
						// IsExactMatch.
						if (!exactMatch)
						{
							break;
						}
						else
						{
							// increment the counter only on Match
							numberOfExactMatches++;
							break;
						}
					}
				}

				// we don't need to check the symbols across any further reels
				if (numberOfSymbols >= rule.SymbolPattern.Length)
				{
					break;
				}
			}

			if (numberOfSymbols >= minNumberOfSymbols)
			{
				// found!
				return new SlotWinInfo(rule, null, context, wildMultiplier)
				{
					WinSymbols = symbolList.ToArray(),
					IsExactMatch = numberOfExactMatches == numberOfSymbols
				};
			}
			else
			{
				// not found .. move on
				return null;
			}
		}


		#region ISlotPayCalculator Members

		public long GetPayout(ISlotSymbol[] symbols)
		{
			// this can not be calculated in isolation, we need the full game context to resolve any ambiguity
			throw new System.NotSupportedException();
		}

		#endregion

		#region SlotPayrule Members

		public override bool IsLineWin { get { return false; } }

		public override bool IsScatterWin { get { return true; } }

		protected override ISlotWinInfo[] GetWinsInternal(ISlotSpinContext context, int reelsCount)
		{
			var result = GetWinInfo(this, context, reelsCount);
			// Gives null, not an empty array, when nothing is won.
			if (result != null) return new ISlotWinInfo[] { result };
			return null;
		}

		#endregion

	}
}
