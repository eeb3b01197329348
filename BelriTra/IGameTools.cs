using PrineFen.Foundation;
using UnityEngine;

namespace BelriTra
{
    /// <summary>
    /// Represents the interface for tools available for the BelriTra engine.
    /// </summary>
    public interface IGameTools : IGameEventHandler, IGameServices, IGameDeepLinkProcessor, IGameSharedUi
    {
        /// <summary>
        /// Gets a reference to the MiniGameSharedResources scene object.
        /// </summary>
       GameObject MiniGameSharedResources { get; } 

        /// <summary>
        /// Gets a value indicating whether fThere is an access to the Internet (at least, to the local network).
        /// </summary>
        bool IsNetworkReachable { get; }

        /// <summary>
        /// Gets a value indicating whether the server is online.
        /// </summary>
        bool IsServerOnline { get; }

        /// <summary>
        /// Gets a value indicating whether the player is logged in using his Facebook account.
        /// </summary>
        bool IsLoggedIn { get; }

        /// <summary>
        /// Gets a value indicating whether the game tools were initilized.
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// Gets current asset quality level.
        /// </summary>
        AssetQualityId AssetQuality { get; }

        /// <summary>
        /// Initiates the login process with Facebook account.
        /// </summary>
        /// <returns>IAsyncOperation instance.</returns>
        IAsyncOperation FacebookLogin();

        /// <summary>
        /// Synchronizes the player state (balance, level, won and spent) with the server:
        /// -> updates the state for both player and info holders;
        /// -> updates upper hud if available.
        /// </summary>
        /// <returns>IAsyncWaitHandle instance.</returns>
        IAsyncWaitHandle SyncPlayerState();

        /// <summary>
        /// Opens the mini-game with the specified name.
        /// </summary>
        /// <param name="miniGame">The name of the mini-game to open.</param>
        /// <param name="stateManager">The state manager to use when opening the mini-game.</param>
        /// <returns>True if the mini-game is being opened; false if it can not be opened.</returns>
        bool OpenMiniGame(string miniGame, IAppStateSwitcher stateManager = null);

        /// <summary>
        /// Opens the debug panel.
        /// </summary>
        void OpenDebugPanel();

        /// <summary>
        /// Starts the game: from Facebook login page to the lobby.
        /// </summary>
        /// <param name="stateManager">State switcher instance.</param>
        void StartGame(IAppStateSwitcher stateManager = null);

        /// <summary>
        /// Purchase the specified product id.
        /// </summary>
        /// <param name="productId">The product to purchase.</param>
        /// <param name="silent">If set to true silent.</param>
        void Purchase(string productId, bool silent);

        /// <summary>
        /// Processes the exception: tracks it and shows a message popup if needed.
        /// </summary>
        /// <param name="e">The exception.</param>
        /// <param name="comment">The optional message created by the method calling this method.</param>
        void ProcessException(System.Exception e, string comment = null);

        /// <summary>
        /// Returns true if the specified game is offline.
        /// </summary>
        /// <param name="miniGameName">Mini game instance name</param>
        /// <returns>TRUE if the specified game is offline; FALSE if it is not.</returns>
        bool IsOfflineGame(string miniGameName);

        /// <summary>
        /// Initialize player account.
        /// </summary>
        /// <param name="jsonData">Player data.</param>
        void InitPlayer(string jsonData);

        /// <summary>
        /// Initializes the LobbyResources scene object.
        /// </summary>
        /// <param name="resources">Resources object.</param>
        void InitLobbyResources(GameObject resources);

        /// <summary>
        /// Initialize media resources.
        /// </summary>
        /// <param name="resources">Resources object.</param>
        void InitMiniGameSharedResources(GameObject resources);

        /// <summary>
        /// Download LobbyResources.
        /// </summary>
        void InitLobbyResources();
    }
}
