/*
 * Declares one paytable rule that is also a pay calculator: it holds its kind, display and
 * anticipation flags, tag, evaluation mode, symbol pattern, payout, bet level, rank and text, most
 * of them settable.
 */
namespace BelriTra
{
	public interface ISlotPayrule : ISlotPayCalculator
	{
		// interface properties
		int Id { get; }

		string Name { get; set; }

		bool IsLineWin { get; }

		bool IsScatterWin { get; }

		bool IsAnticipationTrigger { get; }

		SlotPayruleTypeId Type { get; }

		SlotPayruleTagId Tag { get; set; }

		SlotPayruleEvalModeId EvalMode { get; set; }

		bool Enabled { get; set; }

		bool ProcessInWinCalculator { get; }

		bool ShowInPaytable { get; }

		string[] SymbolPattern { get; set; }

		int Payout { get; set; }

		int BetLevel { get; set; }

		int Rank { get; set; }

		string Text { get; set; }
	}
}
