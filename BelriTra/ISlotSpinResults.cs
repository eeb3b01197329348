/*
 * Declares the full result of one spin: it is both a spin context and bonus info, and adds win and
 * feature flags, win lists split into line, scatter and bonus-trigger wins plus a sorted list, the
 * bet, line bet, total win and rollup info.
 */
namespace BelriTra
{
	public interface ISlotSpinResults : ISlotSpinContext, ISlotBonusInfo
	{
		// interface methods
		// symbol highlighting info
		ISlotSymbolInstance[] GetAnticipationSymbols();

		ISlotSymbolInstance[] GetTeaseSymbols(int reelIndex);

		/// <summary>
		/// Same tease lookup for one reel as the overload above, but also reports a bonus win
		/// through the out flag.
		/// </summary>
		ISlotSymbolInstance[] GetTeaseSymbols(int reelIndex, out bool bonusWin);

		bool IsWin { get; }

		bool IsMultilineWin { get; }

		bool IsBonusWin { get; }

		bool IsNudgeTriggered { get; }

		bool IsVariableWildTriggered { get; }

		bool IsRespinTriggered { get; }


		ISlotSymbolInstance[] WinSymbols { get; }

		ISlotSymbolInstance[] VariableWilds { get; }


		ISlotWinInfo[] Wins { get; }

		ISlotWinInfo[] WinsSorted { get; }

		ISlotWinInfo[] LineWins { get; }

		ISlotWinInfo[] ScatterWins { get; }

		ISlotWinInfo[] BonusTriggers { get; }


		long Bet { get; }

		long LineBet { get; }

		long TotalWin { get; }

		ISlotWinRollupInfo RollupInfo { get; }
	}
}
