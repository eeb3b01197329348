/*
 * An ordered list of payrules that belong to one paytable. New rules are built only by the
 * subclass's CreatePayrule through the public Add, so each subclass fixes the concrete rule type.
 * The default GetWins concatenates every rule's wins in rule order, and subclasses may replace it
 * with their own selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using PrineFen.Foundation;

namespace BelriTra {
	internal abstract class SlotPayruleCollection<T> : SlotPayCalculator, ISlotPayruleCollection<T> where T : class, ISlotPayrule {
		private readonly List<T> _rules = new List<T>();
		private readonly SlotPaytable _paytable;

		public SlotPayruleCollection(SlotPaytable paytable) {
			_paytable = paytable;
		}

		protected abstract T CreatePayrule();

		protected SlotPaytable Paytable {
			get { return _paytable; }
		}

		protected T Add(T rule) {
			_rules.Add(rule);
			return rule;
		}

		#region ISlotPayruleCollection<ISlotPayrule> Members

		/// <summary>
		/// The rule is created, appended and returned for the caller to configure.
		/// </summary>
		public T Add() {
			return Add(CreatePayrule());
		}

		public void Clear() {
			_rules.Clear();
		}

		public override ISlotWinInfo[] GetWins(ISlotSpinContext context, int reelsCount) {
			var result = new List<ISlotWinInfo>(4);
			foreach (var rule in _rules) {
				var winInfos = rule.GetWins(context, reelsCount);
				// Rules returning null are skipped, so the result is an empty array when nothing
				// wins.
				if (winInfos != null) {
					result.AddRange(winInfos);
				}
} 
			return result.ToArray();
		}

		#endregion

		#region IReadOnlyList<ISlotPayrule> Members

		/// <summary>
		/// Index order is insertion order, and an out-of-range index throws from the underlying
		/// list.
		/// </summary>
		public T this[int index] {
			get { return _rules[index]; }
		}

		public int Count {
			get { return _rules.Count; }
		}

		public bool IsEmpty {
			get { return _rules.Count == 0; }
		}

		public bool Contains(T item) {
			return _rules.Contains(item);
		}

		public T[] ToArray() {
			return _rules.ToArray();
		}

		#endregion

		#region IEnumerable<ISlotPayrule> Members

		public IEnumerator<T> GetEnumerator() {
			return _rules.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator() {
			return _rules.GetEnumerator();
		}

		#endregion
	}
}
