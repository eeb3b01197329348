/*
 * Declares the client side of the game server: flags for asset caching and online state, a
 * one-time setup with the device and store identifiers, a switch into offline mode, and one method
 * per server call. Each call returns a request handle typed by what its answer becomes. That is
 * text for replies and an AssetBundle for downloaded resources, or an untyped handle where only
 * success or failure counts.
 */
using UnityEngine;

using PrineFen.Foundation;

namespace BelriTra
{
    public interface IServerApi : IServiceManager, INamedContext
    {
        #region Properties
        bool CachingEnabled { get; set; }
        /// <summary>
        /// In the online implementation this is true only while the last reported request got an
        /// answer and offline mode is off.
        /// </summary>
        bool IsServerOnline { get; }
        bool IsOfflineMode { get; }
        #endregion
        #region Functions
        string GetUrlForSlot(string miniGameId);
        void Initialize(IGameSettings settings, string deviceId, string kochavaDeviceId, string vendorId, string advertisingId, string storeId);
        void SetOfflineMode();

        IServerRequest<string> InitSession();
        IServerRequest<string> Login();
        IServerRequest<string> LoginFacebook(string facebookId, string facebookToken);
        IServerRequest<string> GetPlayerInfo();
        IServerRequest<string> GetGameConfig();
        IServerRequest<string> GetStoreConfig();
        IServerRequest<string> GetMiniGamesConfig();
        IServerRequest<string> GetAssetConfig();
        IServerRequest<string> CollectBonusCredits(BonusCreditsTypeId bonusType);
        IServerRequest<AssetBundle> GetGameResources(IAssetBundleInfo bundleInfo);
        IServerRequest<AssetBundle> GetSlotResources(IAssetBundleInfo bundleInfo);
        IServerRequest<AssetBundle> GetSlotResources(string slotName);
        IServerRequest<string> UpdatePlayerInfo(long addBalance, IPlayerState playerInfo, IPlayerOperationInfo[] ops = null);
        IServerRequest LogError(string type, string message, string stackTrace, string context);
        IServerRequest VerifyPurchase(string storeId, string productId, string transactionId, string receipt);
        IServerRequest<string> UpdateTournament(int miniGameId, long winAmount);
        IServerRequest<string> GetTournamentInfo(int miniGameId);
        IServerRequest SendTapjoyReferrerData(string apiKey, string deviceId, string advertisingId, int isLimitAdTrackingEnabled, string referrer);
        #endregion
    }
}
