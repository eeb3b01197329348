using PrineFen.Foundation;
using PrineFen.Foundation.Serialization;

namespace BelriTra
{
    /// <summary>
    /// Holds the game data; the configs are filled by their own FromJson and the player by the
    /// server's player JSON.
    /// </summary>
    internal class GameInfo : IGameInfo
    {
        private const string _firstLaunchValueName = "GameInfo.FirstLaunch";

        private readonly GameConfig         _config = new GameConfig();
        private readonly GameSettings       _settings;
        private readonly AssetManager       _assetManager = new AssetManager();
        private readonly MiniGameCollection _miniGames;
        private readonly StoreInfo          _store = new StoreInfo();
        private readonly Player             _player;
        private readonly BonusCredits       _dailyBonus;
        private readonly BonusCredits       _hourlyBonus;
        private readonly bool               _isFirstLaunch;

        public GameInfo(IUserSettings settings, bool debugMode)
        {
            _settings    = new GameSettings(settings, debugMode);
            _miniGames   = new MiniGameCollection(_assetManager);
            _player      = new Player(_config);
            _dailyBonus  = new BonusCredits(_config, settings, BonusCreditsTypeId.Daily);
            _hourlyBonus = new BonusCredits(_config, settings, BonusCreditsTypeId.Hourly);

            // The first run on this device leaves a mark in user settings.
            _isFirstLaunch = !settings.HasValue(_firstLaunchValueName);
            settings.SetValue(_firstLaunchValueName, false);
        }

        public IGameConfig Config => _config;
        public IGameSettings Settings => _settings;
        public IAssetManager AssetManager => _assetManager;
        public IPlayerInfo Player => _player;
        public IMiniGameCollection MiniGames => _miniGames;
        public IStoreInfo Store => _store;
        public IBonusCredits DailyBonus => _dailyBonus;
        public IBonusCredits HourlyBonus => _hourlyBonus;
        public bool IsFirstLaunch => _isFirstLaunch;

        /// <summary>
        /// Enabled and either unlocked for all or within the player's level.
        /// </summary>
        public bool IsMiniGameEnabled(IMiniGameSummary miniGame)
        {
            return miniGame.Enabled && (_miniGames.MiniGamesUnlocked || miniGame.PlayerLevel <= _player.Level);
        }

        public void Initialize(string jsonData)
        {
            IDataNode root = Json.DeserializeNode(jsonData);
            _player.FromNode(root, 0L);
            // Bonus rolls are seeded per player.
            _config.Initialize(_player.Id);
            ReadBonuses(root);
        }

        public void Update(string jsonData, long addBalance)
        {
            _player.FromNode(Json.DeserializeNode(jsonData), addBalance);
        }

        public void UpdateBonuses(string jsonData)
        {
            ReadBonuses(Json.DeserializeNode(jsonData));
        }

        /// <summary>
        /// Reads "dailyBonus" and "hourlyBonus" as { "timeLeft": seconds, "multiplier": n }; a
        /// missing one keeps its state.
        /// </summary>
        private void ReadBonuses(IDataNode root)
        {
            if (root == null)
                return;
            ReadBonus(root["dailyBonus"], _dailyBonus);
            ReadBonus(root["hourlyBonus"], _hourlyBonus);
        }

        private static void ReadBonus(IDataNode node, BonusCredits bonus)
        {
            if (node != null && node.IsClass)
            {
                bonus.Initialize(node.Attributes.GetInt64("timeLeft", 0L), node.Attributes.GetInt32("multiplier", 1));
            }
        }
    }
}
