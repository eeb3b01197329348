/*
 * Gathers the state the client works with: config, settings, assets, player, mini-games, store and
 * both bonus timers. Initialize takes the first JSON payload, and Update and UpdateBonuses take
 * later ones.
 */
using PrineFen.Foundation;

namespace BelriTra
{
    public interface IGameInfo
    {
        IGameConfig Config { get; }

        IGameSettings Settings { get; }

        IAssetManager AssetManager { get; }

        IPlayerInfo Player { get; }

        IMiniGameCollection MiniGames { get; }

        IStoreInfo Store { get; }

        IBonusCredits DailyBonus { get; }

        IBonusCredits HourlyBonus { get; }

        bool IsFirstLaunch { get; }

        bool IsMiniGameEnabled(IMiniGameSummary miniGame);

        void Initialize(string jsonData);

        void Update(string jsonData, long addBalance);

        void UpdateBonuses(string jsonData);
    }
}
