using System;
using System.Collections.Generic;

namespace BelriTra {
	/// <summary>
	/// Payrule that triggers a bonus game, evaluated either along paylines or as scatter.
	/// </summary>
	internal class SlotBonusTrigger : SlotPayrule, ISlotBonusTrigger {
		public SlotBonusTrigger(SlotPaytable paytable)
			: base(paytable, SlotPayruleTypeId.BonusTrigger) {
		}

		#region ISlotBonusTrigger Members

		/// <summary>
		/// One flag backs both IsLine and IsScatter, so setting either always sets the other to its
		/// opposite.
		/// </summary>
		private bool _scatter;

		public bool IsLine {
			get { return !_scatter; }
			set { _scatter = !value; }
		}

		public bool IsScatter {
			get { return _scatter; }
			set { _scatter = value; }
		}

		public int BonusSize { get; set; }

		/// <summary>
		/// First pattern entry that is not the "*" placeholder; empty when the pattern is null or
		/// all placeholders.
		/// </summary>
		public string BonusSymbol {
			get {
				if (this.SymbolPattern != null) {
					foreach (var symbol in this.SymbolPattern) {
						if (symbol != SlotSymbol.AnyName) {
							return symbol;
						}
					}
				}

				return String.Empty;
			}
		}

		public SlotBonusTypeId BonusType { get; set; }

		public override bool IsLineWin {
			get { return !_scatter; }
		}

		public override bool IsScatterWin {
			get { return _scatter; }
		}

		public override bool IsAnticipationTrigger {
			// Assume all bonus games except Respin are anticipating.
			get { return BonusType != SlotBonusTypeId.Respin; }
		}

		protected override ISlotWinInfo[] GetWinsInternal(ISlotSpinContext context, int reelsCount) {
			var field = context.Field;
			// Zero, negative or too-large reel counts fall back to every reel on the field.
			if (reelsCount <= 0 || reelsCount > field.NumberOfReels) {
				reelsCount = field.NumberOfReels;
			}

			// "Free spins" bonus type has a results as free-spins count.
			if (BonusType == SlotBonusTypeId.FreeSpins) {
				var winInfo = GetWinsInternal_FreeSpins(context, reelsCount);
				// A free-spins trigger that does not hit drops through to return null.
				if (winInfo != null) {
					return new ISlotWinInfo[] { winInfo };
				}
			}
			// "Respin" bonus type has the result as *a* new game state + option to play it.
			// Handle it by creating regular wins and set them with information about re-spin.
			else if (BonusType == SlotBonusTypeId.Respin) {
				return GetWinsInternal_Respin(context, reelsCount);
			}
			// "Bonus wheel" bonus type has a results as multi-dimensional combinations.
			// Secondary wheels are used to further increase the final result.
			else if (BonusType == SlotBonusTypeId.BonusWheel) {
				return GetWinsInternal_BonusWheel(context, reelsCount);
			}

			return null;
		}
		#endregion

		/// <summary>
		/// Only scatter free-spins triggers are supported; a line trigger throws.
		/// </summary>
		private ISlotWinInfo GetWinsInternal_FreeSpins(ISlotSpinContext context, int reelsCount) {
			if (this.IsScatter) {
				// Consider slot outcome "win" if number of required scatter symbols were found that triggers a free-spins game.
				var winInfo = SlotScatterWin.GetWinInfo(this, context, reelsCount);
				if (winInfo != null) {
					// The free-spins count comes from BonusSize, not from the number of matched
					// symbols.
					winInfo.FreeSpins = this.BonusSize;
				}
				return winInfo;
			}
			throw new NotImplementedException();
		}

		private ISlotWinInfo[] GetWinsInternal_Respin(ISlotSpinContext context, int reelsCount) {
			if (this.IsScatter) {
				throw new NotImplementedException();
			} else {
				// Consider slot outcome to play a respin game if required pattern given by optional symbols are found.
				var winInfos = SlotLineWin.GetWinInfo(this, context, reelsCount);
				if (winInfos != null) {
					// Store the parts of the pattern that remains fixed when playing the respin feature.
					var list = new List<int>(reelsCount);
					// Non-placeholder pattern positions are the reels held fixed during the
					// respin.
					for (int i = 0; i < reelsCount; i++) {
						if (this.SymbolPattern[i] != SlotSymbol.AnyName) {
							list.Add(i);
						}
					}
					var reelIndexes = list.ToArray();

					foreach (var winInfo in winInfos) {
						winInfo.RespinReelIndexes = reelIndexes;
					}
				}
				return winInfos;
			}
		}

		private ISlotWinInfo[] GetWinsInternal_BonusWheel(ISlotSpinContext context, int reelsCount) {
			if (this.IsScatter) {
				// Consider slot outcome "win" if number of required scatter symbols were found that triggers a bonus-wheel game.
				var winInfo = SlotScatterWin.GetWinInfo(this, context, reelsCount);
				if (winInfo != null) {
					// The wheel stop result is attached so Payout multiplies by the wheel payout.
					winInfo.BonusWheelResult = context.Outcome.BonusWheelStopSymbol;
					return new ISlotWinInfo[] { winInfo };
				}
			} else {
				// Consider slot outcome to play a bonus-wheel game if required pattern and/or symbols are found.
				var winInfos = SlotLineWin.GetWinInfo(this, context, reelsCount);
				if (winInfos != null) {
					foreach (var winInfo in winInfos) {
						winInfo.BonusWheelResult = context.Outcome.BonusWheelStopSymbol;
					}
				}
				return winInfos;
			}
			return null;
		}
	}
}
