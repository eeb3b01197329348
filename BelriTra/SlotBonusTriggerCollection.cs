/*
 * Holds the bonus-trigger payrules of a paytable and reduces their wins to at most one per bonus
 * symbol. LineWins and ScatterWins are lazy filters over the same rules, split by each rule's
 * IsLine or IsScatter flag. GetWins asks every rule for its wins and keeps one per bonus symbol,
 * so two rules triggered by the same symbol grant a single bonus.
 */
using System;
using System.Collections.Generic;

namespace BelriTra {
	internal class SlotBonusTriggerCollection : SlotPayruleCollection<ISlotBonusTrigger>, ISlotBonusTriggerCollection {
		public SlotBonusTriggerCollection(SlotPaytable paytable)
			: base(paytable) {
		}

		#region ISlotBonusTriggerCollection Members

		#region Line wins

		/// <summary>
		/// Evaluated on each enumeration, so it also reflects rules added after the property was
		/// read.
		/// </summary>
		public IEnumerable<ISlotBonusTrigger> LineWins {
			get {
				foreach (var rule in this) {
					if (rule.IsLine) {
						yield return rule;
					}
				}
			}
		}

		#endregion

		#region Scatter wins

		public IEnumerable<ISlotBonusTrigger> ScatterWins {
			get {
				foreach (var rule in this) {
					if (rule.IsScatter) {
						yield return rule;
					}
				}
			}
		}

		#endregion

		#endregion

		#region SlotPayruleCollection Members

		public override ISlotWinInfo[] GetWins(ISlotSpinContext context, int reelsCount) {
			// Use a dictionary to keep track of which special symbol grants all the free game(s), so 
			//  that we grant the free-game(s) only once.
			var results = new Dictionary<string, ISlotWinInfo>(4);

			foreach (var rule in this) {
				var winInfos = rule.GetWins(context, reelsCount);
				if (winInfos != null && winInfos.Length > 0) {
					// A rule with no bonus symbol contributes nothing here, even when it matched.
					string symbol = rule.BonusSymbol;
					if (!String.IsNullOrEmpty(symbol)) {
						ISlotWinInfo winInfo;
						if (results.TryGetValue(symbol, out winInfo)) {
							// Only each rule's first win is compared; on a tie the win stored
							// first stays.
							if (winInfos[0].CompareTo(winInfo) > 0) {
								results[symbol] = winInfos[0];
							}
						} else {
							results.Add(symbol, winInfos[0]);
						}
					}
				}
			}

			var wins = new ISlotWinInfo[results.Count];
			results.Values.CopyTo(wins, 0);
			return wins;
		}

		protected override ISlotBonusTrigger CreatePayrule() {
			return new SlotBonusTrigger(this.Paytable);
		}

		#endregion
	}
}
