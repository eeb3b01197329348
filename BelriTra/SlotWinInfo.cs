/*
 * The result of one payrule matching on a spin: the rule, its payline if any, the matched symbols,
 * and bonus details such as free spins, a bonus-wheel stop and the reels held for a respin. Payout
 * is computed on every read, so setting BonusWheelResult changes it. A single shared NoWin
 * instance with no rule stands for no win and pays 0.
 */
using System;
using System.Text;

namespace BelriTra {
	internal class SlotWinInfo : ISlotWinInfo, ISlotBonusInfo {
		public static ISlotWinInfo NoWin { get { return _noWin; } }

		private static SlotWinInfo _noWin = new SlotWinInfo();
		private readonly ISlotSpinContext _context;
		private readonly ISlotPayrule _payrule;
		private readonly ISlotPayline _payline;
		private readonly int _wildMultiplier = 1;

		private SlotWinInfo() {
			_payrule = null;
			_payline = null;
			_context = null;

			_wildMultiplier = 1;
		}

		public SlotWinInfo(ISlotPayrule payrule, ISlotPayline payline, ISlotSpinContext context, int wildMultiplier) {
			if (payrule == null) {
				throw new ArgumentNullException("payrule");
			}
			_payrule = payrule;
			_payline = payline;
			_context = context;
			_wildMultiplier = wildMultiplier;
		}

		#region ISlotWinInfo Members

		public ISlotPayrule Payrule {
			get { return _payrule; }
		}

		public ISlotPayline Payline {
			get { return _payline; }
		}

		public ISlotSymbolInstance[] Symbols {
			get {
				if (_context != null) {
					if (Payline != null) {
						// Re-read from the spin outcome on each access, unlike WinSymbols, which
						// is fixed when the win is made.
						return Payline.GetSymbols(_context.Outcome, 0);
					} else {
						return _context.Outcome.GetSymbolsForReels(0);
					}
				}
				return null;
			}
		}

		public ISlotSymbolInstance[] WinSymbols { get; set; }

		public bool IsBlankWin {
			get {
				// An empty or missing list is not a blank win; otherwise every win symbol must be
				// blank.
				if (this.WinSymbols != null && this.WinSymbols.Length > 0) {
					foreach (var instance in this.WinSymbols) {
						if (!instance.IsBlank) {
							return false;
						}
					}
					return true;
				}
				return false;
			}
		}

		public int Payout {
			get {
				if (_payrule != null) {
					// Example: a rule paying 10 with a wild multiplier of 2 pays 20, and a wheel
					// stop paying 3 raises that to 60.
					int payout = _payrule.Payout * _wildMultiplier;
					if (BonusWheelResult != null) {
						payout *= BonusWheelResult.Payout;
					}
					return payout;
				}
				return 0;
			}
		}

		public bool IsExactMatch { get; set; }

		public bool IsLineWin {
			get { return _payrule != null && _payrule.IsLineWin; }
		}

		public bool IsScatterWin {
			get { return _payrule != null && _payrule.IsScatterWin; }
		}

		public bool IsBonusWin {
			get { return _payrule != null && _payrule.Type == SlotPayruleTypeId.BonusTrigger; }
		}

		#endregion

		#region ISlotBonusInfo Members

		public int FreeSpins { get; set; }

		#endregion

		#region ISlotBonus Members

		public ISlotWheelSymbolInstance BonusWheelResult { get; set; }

		public int[] RespinReelIndexes { get; set; }

		#endregion

		public int CompareTo(ISlotWinInfo other) {
			// Ranks by payout, then free spins, then exact over substituted match; a positive
			// result means this win ranks higher.
			if (this.Payout == other.Payout) {
				if (this.FreeSpins == other.FreeSpins) {
					if (IsExactMatch == other.IsExactMatch) {
						return 0;
					} else {
						if (!IsExactMatch) {
							return -1;
						} else {
							return 1;
						}
					}
				} else {
					return FreeSpins - other.FreeSpins;
				}
			} else {
				return Payout - other.Payout;
			}
		}

		public override string ToString() {
			// Produces text such as {Payline:3,Symbols:A|B|C,Payrule:X, Payout:20}, and parts that
			// are absent or zero are left out.
			var builder = new StringBuilder(64);
			builder.Append('{');
			if (Payline != null) {
				builder.Append("Payline:"); builder.Append(Payline.Id); builder.Append(',');
			}
			if (WinSymbols != null) {
				builder.Append("Symbols:");
				// Prints the symbols that make up the win, which need no spin context.
				for (int i = 0; i < WinSymbols.Length; i++) {
					if (i > 0) {
						builder.Append('|');
					}
					builder.Append(WinSymbols[i].Name);
				}
				builder.Append(',');
			}
			if (Payrule != null) {
				builder.Append("Payrule:"); builder.Append(Payrule.Name);
			}
			if (Payout > 0) {
				builder.Append(", Payout:"); builder.Append(Payout);
			}
			if (FreeSpins > 0) {
				builder.Append(", Free spins:"); builder.Append(FreeSpins);
			}
			builder.Append('}');
			return builder.ToString();
		}
	}
}
