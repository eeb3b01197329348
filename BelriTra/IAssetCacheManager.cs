using PrineFen.Foundation;
using UnityEngine;

namespace BelriTra
{
    /// <summary>
    /// Represents the interface of asset cache manager.
    /// </summary>
    public interface IAssetCacheManager : IServiceManager, INamedContext
    {
        /// <summary>
        /// Initializes assets manager.
        /// </summary>
        /// <param name="serverApi">Server API.</param>
        void Initialize(IServerApi serverApi);

        /// <summary>
        /// Initializes asset manager to check and update assets.
        /// </summary>
        /// <param name="assetManager">Pointer to asset manager instance.</param>
        /// <param name="miniGames">Mini games collection.</param>
        /// <returns>IAsyncWaitHandle instance.</returns>
        IAsyncWaitHandle InitializeAssets(IAssetManager assetManager, IMiniGameCollection miniGames);

        /// <summary>
        /// Updates the assets.
        /// </summary>
        /// <param name="playerLevel">Player level.</param>
        void UpdateAssets(int playerLevel);

        /// <summary>
        /// Preloads the specified mini-game.
        /// </summary>
        /// <param name="miniGameId">The mini-game to preload.</param>
        /// <returns>IAsyncWaitHandle instance.</returns>
        IAsyncWaitHandle PreloadMiniGame(string miniGameId);

        /// <summary>
        /// Locks a mini-game (prevents it from being removed from the cache during the cache cleanup process).
        /// </summary>
        /// <param name="miniGameId">The mini-game id.</param>
        /// <param name="enter">Lock flag.</param>
        void LockMiniGame(string miniGameId, bool enter);

        /// <summary>
        /// Loads the mini-game asset bundle.
        /// </summary>
        /// <param name="miniGameId">The mini-game id.</param>
        /// <returns>IAsyncOperation instance.</returns>
        IAsyncOperation<AssetBundle> LoadMiniGame(string miniGameId);

        /// <summary>
        /// Gets a value indicating whether a mini-game is cached on the device.
        /// </summary>
        /// <param name="miniGameId">The mini-game id.</param>
        /// <returns>True if the mini-game is cached on the device; otherwise, false.</returns>
        bool IsMiniGameCached(string miniGameId);
    }
}
