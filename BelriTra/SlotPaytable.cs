/*
 * The root of a paytable: it owns one collection each for line wins, scatter wins and bonus
 * triggers, passing itself to each. It presents the three as one read-only sequence in that fixed
 * order and hands out rule ids through NextId. GetWins takes the best line win on each payline
 * plus the deduplicated bonus-trigger wins, and scatter-win rules take no part in it.
 */
using System;
using System.Collections.Generic;

using PrineFen.Foundation;

namespace BelriTra {
	internal class SlotPaytable : SlotPayCalculator, ISlotPaytable {
		private WildMultiplierModeId _wildMode;
		private SlotLineWinCollection _lineWins;
		private SlotScatterWinCollection _scatterWins;
		private SlotBonusTriggerCollection _bonusTriggers;
		private int _nextId;

		/// <summary>
		/// Pre-increments, so ids start at 1 and every read consumes a new id; Clear resets the
		/// counter.
		/// </summary>
		internal int NextId { get { return ++_nextId; } }

		public SlotPaytable() {
			_lineWins = new SlotLineWinCollection(this);
			_scatterWins = new SlotScatterWinCollection(this);
			_bonusTriggers = new SlotBonusTriggerCollection(this);
		}

		#region ISlotPaytable Members

		public WildMultiplierModeId WildMode { get { return _wildMode; } set { _wildMode = value; } }

		public ISlotLineWinCollection LineWins { get { return _lineWins; } }

		public ISlotScatterWinCollection ScatterWins { get { return _scatterWins; } }

		public ISlotBonusTriggerCollection BonusTriggers { get { return _bonusTriggers; } }

		/// <summary>
		/// Returns all payrules as ordered list.
		/// </summary>
		public ISlotPayrule[] ToArrayForPaytable() {
			// Collect all rules that should be shown in the pay-table.
			var rules = new List<ISlotPayrule>(Count);
			foreach (var rule in _lineWins) {
				if (rule.ShowInPaytable) {
					rules.Add(rule);
				}
			}
			foreach (var rule in _scatterWins) {
				if (rule.ShowInPaytable) {
					rules.Add(rule);
				}
			}
			foreach (var rule in _bonusTriggers) {
				if (rule.ShowInPaytable) {
					rules.Add(rule);
				}
			}

			// Order them.
			var sortedRules = rules.ToArray();
			// Sorts by descending Rank, then descending Payout, then ascending Id. For example,
			// equal ranks with payouts 50 and 20 put the 50 first, and equal rank and payout fall
			// back to the lower Id.
			Array.Sort(sortedRules, (x, y) => {
				if (x.Rank != y.Rank) {
					return y.Rank - x.Rank;
				} else if (y.Payout != x.Payout) {
					return y.Payout - x.Payout;
				} else {
					return x.Id - y.Id;
				}
			});

			return sortedRules;
		}
		#endregion

		#region ISlotPayruleCollection<ISlotPayrule> Members

		public void Clear() {
			_nextId = 0;
			_lineWins.Clear();
			_scatterWins.Clear();
			_bonusTriggers.Clear();
		}

		public override ISlotWinInfo[] GetWins(ISlotSpinContext context, int reelsCount) {
			// Collect wins from all line payrules.
			var results = new List<ISlotWinInfo>();

			foreach (var payline in context.Field.Paylines) {
				var lineWin = _lineWins.GetLineWin(payline, context, reelsCount);
				// GetLineWin returns NoWin rather than null, so only the paying paylines are kept.
				if (lineWin.Payout > 0) {
					results.Add(lineWin);
				}
			}

			// Collect wins from all bonus trigger payrules.
			var bonusTriggerResult = _bonusTriggers.GetWins(context, reelsCount);
			// Bonus wins are added whatever their payout, since a free-spin trigger carries its
			// value in FreeSpins.
			foreach (var win in bonusTriggerResult) {
				results.Add(win);
			}

			return results.ToArray();
		}

		#endregion

		#region IReadOnlyCollection<ISlotPayrule> Members

		public bool IsEmpty {
			get {
				return _lineWins.Count == 0 && _scatterWins.Count == 0 && _bonusTriggers.Count == 0;
			}
		}

		public int Count {
			get {
				return _lineWins.Count + _scatterWins.Count + _bonusTriggers.Count;
			}
		}

		public bool Contains(ISlotPayrule item) {
			// Dispatches on the rule's interface type; a rule implementing none of the three is
			// never reported as contained.
			if (item is ISlotLineWin) {
				return _lineWins.Contains(item as ISlotLineWin);
			} else if (item is ISlotScatterWin) {
				return _scatterWins.Contains(item as ISlotScatterWin);
			} else if (item is ISlotBonusTrigger) {
				return _bonusTriggers.Contains(item as ISlotBonusTrigger);
			} else {
				return false;
			}
		}

		public ISlotPayrule[] ToArray() {
			// Filled in the same line, scatter, bonus order used by enumeration.
			var items = new ISlotPayrule[this.Count];
			int j = 0;
			for (int i = 0; i < _lineWins.Count; i++) {
				items[j++] = _lineWins[i];
			}
			for (int i = 0; i < _scatterWins.Count; i++) {
				items[j++] = _scatterWins[i];
			}
			for (int i = 0; i < _bonusTriggers.Count; i++) {
				items[j++] = _bonusTriggers[i];
			}
			return items;
		}

		#endregion

		#region IEnumerable<ISlotPayrule> Members

		public IEnumerator<ISlotPayrule> GetEnumerator() {
			foreach (var payrule in _lineWins) {
				yield return payrule;
			}
			foreach (var payrule in _scatterWins) {
				yield return payrule;
			}
			foreach (var payrule in _bonusTriggers) {
				yield return payrule;
			}
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return this.GetEnumerator();
		}

		#endregion
	}
}
