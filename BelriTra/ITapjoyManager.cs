using PrineFen.Foundation;
using System;

namespace BelriTra
{
    /// <summary>
    /// Represents the interface of analytics service manager.
    /// </summary>
    public interface ITapjoyManager : IServiceManager, IGameEventHandler, INamedContext
    {
        /// <summary>
        /// Occurs when tapjoy is connected.
        /// </summary>
        event EventHandler Connected;

        /// <summary>
        /// Occurs when the tapjoy ad is dismissed.
        /// </summary>
        event EventHandler ContentDismissed;

        /// <summary>
        /// Occurs when deep link is received from tapjoy.
        /// </summary>
        event EventHandler<TapjoyDeepLinkEventArgs> DeepLinkRequested;

        /// <summary>
        /// Occurs when purchase is received from tapjoy.
        /// </summary>
        event EventHandler<TapjoyPurchaseEventArgs> PurchaseRequested;

        /// <summary>
        /// Occurs when the reward is received from tapjoy.
        /// </summary>
        event EventHandler<TapjoyRewardEventArgs> RewardRequested;

        /// <summary>
        /// Gets a value indicating whether the Tapjoy is connected to the server.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Gets or sets a value indicating whether tapjoy is available or not.
        /// </summary>
        bool IsTapjoyAvailable { get; set; }

        /// <summary>
        /// Initializes analytics service manager.
        /// </summary>
        /// <param name="serverApi">Server API.</param>
        /// <param name="isFirstLaunch">True is the application is launched for the first time.</param>
        /// <param name="purchaseManager">Purchese manager.</param>
        void Initialize(IServerApi serverApi, bool isFirstLaunch, IPurchaseManager purchaseManager = null);

        /// <summary>
        /// Sets the user cohort.
        /// </summary>
        /// <param name="index">Cohort index (1..5).</param>
        /// <param name="value">Cohort value.</param>
        void SetUserCohort(int index, string value);

        /// <summary>
        /// Requests the tapjoy ad for a mini-game.
        /// </summary>
        /// <param name="gameName">The mini game slug.</param>
        /// <returns>Iterator.</returns>
        IAsyncOperation LoadAdForMiniGame(string gameName);

        /// <summary>
        /// Requests the tapjoy ad for the lobby.
        /// </summary>
        /// <returns>Iterator.</returns>
        IAsyncOperation LoadAdForReturnToLobby();

        /// <summary>
        /// Requests the tapjoy ad for a store.
        /// </summary>
        /// <returns>Iterator.</returns>
        IAsyncOperation LoadAdForStore();
    }
}
