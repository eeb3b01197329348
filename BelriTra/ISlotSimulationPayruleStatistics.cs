/*
 * Declares per-payrule simulation totals: the rule, the credits it won and its hit count.
 */
namespace BelriTra
{
	public interface ISlotSimulationPayruleStatistics
	{
		ISlotPayrule Payrule { get; }

		long CreditsWon { get; }

		int HitCount { get; }
	}
}
