/*
 * Declares one win: its payrule, payline, all and winning symbols, kind flags and payout, plus
 * bonus info; IComparable lets arrays of wins be sorted.
 */
using System;

namespace BelriTra
{
	// for line wins and scatter wins
	public interface ISlotWinInfo : ISlotBonusInfo, IComparable<ISlotWinInfo>
	{
		// interface properties
		ISlotPayrule Payrule { get; }

		ISlotPayline Payline { get; }

		ISlotSymbolInstance[] Symbols { get; }

		ISlotSymbolInstance[] WinSymbols { get; }

		bool IsLineWin { get; }

		bool IsScatterWin { get; }

		bool IsBonusWin { get; }

		int Payout { get; }

		bool IsExactMatch { get; }

		bool IsBlankWin { get; }
	}
}
