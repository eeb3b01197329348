/*
 * Splits game configuration into read-only parameters (policy URLs, XP and bet rates, bet values,
 * piggy-bank settings) and helper lookups for credits and XP by level, bet or bonus type.
 * IGameConfig combines both, adds lobby assets and local notifications, loads from JSON and can be
 * reset to defaults.
 */
using PrineFen.Foundation;

namespace BelriTra
{
    public interface IGameConfig : IGameConfigParams, IGameConfigHelpers, IJsonSerializable
    {
        string[] LobbyAssets { get; }

        INotificationCollection LocalNotifications { get; }

        void ResetToDefaults();
    }

    public interface IGameConfigHelpers
    {
        int GetBonusCredits(BonusCreditsTypeId bonusType);

        int GetCreditsForLevel(int level);

        int GetXpForLevel(int level);

        int GetXpForBet(long bet);
    }

    public interface IGameConfigParams
    {
        string PrivacyPolicyUrl { get; }
        string TermsOfServiceUrl { get; }
        string ReportProblemUrl { get; }

        float XpPerBet { get; }
        float DefaultBetPercent { get; }

        /// <summary>
        /// The bet values depend on the payline count, so callers pass the machine's number of
        /// paylines.
        /// </summary>
        long[] GetBets(int numberOfPaylines);
        IPiggyBankConfig PiggyBank { get; }
    }

    public interface IPiggyBankConfig
    {
        bool Enabled { get; }
        long DefaultBalance { get; }
        long MaxBalance { get; }
        string ProductId { get; }
        ulong NumberOfSpins { get; }

        long GetCreditsForBet(long bet);
        decimal GetBreakPrice(long credits);
    }
}
