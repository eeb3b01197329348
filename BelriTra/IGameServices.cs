namespace BelriTra
{
    /// <summary>
    /// Represents the interface for services that the BelriTra engine can use.
    /// </summary>
    public interface IGameServices
    {
        /// <summary>
        /// Gets a reference to the LobbyResources object.
        /// </summary>
        /// <value>
        /// ILobbyResources instance.
        /// </value>
        ILobbyResources LobbyResources { get; }

        /// <summary>
        /// Gets a reference to the AssetCacheManager object.
        /// </summary>
        /// <value>
        /// IAssetCacheManager instance.
        /// </value>
        IAssetCacheManager AssetCacheManager { get; }

        /// <summary>
        /// Gets a reference to the ServerApi object.
        /// </summary>
        /// <value>
        /// IServerApi instance.
        /// </value>
        IServerApi ServerApi { get; }

        /// <summary>
        /// Gets a reference to the FacebookApi object.
        /// </summary>
        /// <value>
        /// IFacebookApi instance.
        /// </value>
        IFacebookApi FacebookApi { get; }

        /// <summary>
        /// Gets a reference to the PurchaseManager object.
        /// </summary>
        /// <value>
        /// IPurchaseManager instance.
        /// </value>
        IPurchaseManager PurchaseManager { get; }

        /// <summary>
        /// Gets a reference to the TapjoyManager object.
        /// </summary>
        /// <value>
        /// ITapjoyManager instance.
        /// </value>
        ITapjoyManager TapjoyManager { get; }

        /// <summary>
        /// Gets a reference to the NotificationManager object.
        /// </summary>
        /// <value>
        /// INotificationManager instance.
        /// </value>
        INotificationManager NotificationManager { get; }
    }
}
