/*
 * Builds and sends every client call to the game backend. ServerApi turns each API method into a
 * ServerApiRequest from the abstract CreateRequest, fills its parameter dictionary, starts it and
 * returns it so callers can wait on it. Initialize must run first, because the request methods and
 * all logging read the device identifiers and settings it stores. Each request runs as a coroutine
 * hosted by the ServerApi. The coroutine waits while the request is suspended, then steps the
 * subclass's ExecuteInternal. Player-state updates are serialized to JSON, encrypted and signed on
 * a worker thread, using the key that InitEncryptKey sets.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

using System.Security.Cryptography;
using System.IO;

namespace BelriTra
{
    /// <summary>
    /// Base for concrete back ends. Subclasses supply the URLs, online state, session token and
    /// CreateRequest. This class owns the request-building methods and the shared logging, URL and
    /// encryption helpers.
    /// </summary>
    internal abstract class ServerApi : UnityServiceManager, IServerApi
    {
        #region Types
        /// <summary>
        /// Chooses which host a request goes to. CreateRequest defaults to GameServer; only
        /// GetResources and SendTapjoyReferrerData pass another value.
        /// </summary>
        protected enum ServerUrlId
        {
            GameServer,
            ResourceServer,
            TapjoyServer
        }
        #endregion
        #region Events
        /// <summary>
        /// Explicit accessors over the private delegate field mean only TriggerServerStatusChanged
        /// can raise this event.
        /// </summary>
        public event EventHandler<ServerStatusEventArgs> ServerOnlineStatusChanged
        {
            add { _serverOnlineStatusChanged += value; }
            remove { _serverOnlineStatusChanged -= value; }
        }
        #endregion
        #region IServerApi implementation
        /// <summary>
        /// These base values (empty URL and token, not online, not offline) are defaults for
        /// subclasses to override; OfflineServerApi overrides only ServerUrl and Name.
        /// </summary>
        public virtual string ServerUrl
        {
            get { return string.Empty; }
        }
        public virtual string SessionToken
        {
            get { return string.Empty; }
        }
        /// <summary>
        /// Assigning the current value does nothing; a change is stored, flushed and logged through
        /// SetCachingEnabled.
        /// </summary>
        public bool CachingEnabled
        {
            get { return _cachingEnabled; }
            set
            {
                if (_cachingEnabled != value)
                {
                    SetCachingEnabled(value);
                }
            }
        }
        public virtual bool IsServerOnline
        {
            get { return false; }
        }
        public virtual bool IsOfflineMode
        {
            get { return false; }
        }
        /// <summary>
        /// Returns a server-relative path, not a full URL: if ResourceVersion prints as 5 on
        /// Android, "slot1" becomes "/v5/android/slot1".
        /// </summary>
        public virtual string GetUrlForSlot(string miniGameId)
        {
            return GetResourcePath(miniGameId);
        }
        /// <summary>
        /// Must run before any request is built, since the request methods read these identifiers
        /// and every log helper dereferences Settings.
        /// </summary>
        public virtual void Initialize(IGameSettings settings, string deviceId, string kochavaDeviceId, string vendorId, string advertisingId, string storeId)
        {
            Settings = settings;
            DeviceId = deviceId;
            KochavaDeviceId = kochavaDeviceId;
            VendorId = vendorId;
            AdvertisingId = advertisingId;
            StoreId = storeId;

            // GetValue writes the stored flag straight into _cachingEnabled. If a value exists it
            // is only logged; otherwise caching defaults to on and that default is saved for later
            // launches.
            if (AppTools.UserSettings.GetValue(_cachingEnabledValueName, out _cachingEnabled))
            {
                ReportCachingEnabled();
            }
            else
            {
                SetCachingEnabled(true);
            }
        }
        public virtual void SetOfflineMode() {}
        /// <summary>
        /// Returns the shared Dummy operation; subclasses with a real connection replace this.
        /// </summary>
        public virtual IAsyncOperation UpdateOnlineStatus()
        {
            return UnityAsyncOperation.Dummy;
        }
        #endregion
        #region INamedContext implementation
        public override string Name
        {
            get { return "ServerApi"; }
        }
        #endregion
        #region Private members
        /// <summary>
        /// Key under which the caching flag is kept in AppTools.UserSettings between launches.
        /// </summary>
        private const string _cachingEnabledValueName = "ServerApi.CachingEnabled";
        private EventHandler<ServerStatusEventArgs> _serverOnlineStatusChanged;
        private bool _cachingEnabled;
        /// <summary>
        /// Password text for EncryptData. It stays null until InitEncryptKey runs, and EncryptData
        /// throws while it is null or empty.
        /// </summary>
        private string _encryptKey;
        /// <summary>
        /// Scratch builder shared by GetUrl, GetGetUrl and LogRequest. Each resets Length to 0
        /// first and copies its text out with ToString before returning, so later reuse never
        /// changes an earlier result.
        /// </summary>
        private StringBuilder _tmpStringBuilder = new StringBuilder(1024);
        /// <summary>
        /// Stores the flag, flushes user settings at once so the value is written without waiting
        /// for another save, then logs the new state.
        /// </summary>
        private void SetCachingEnabled(bool enabled)
        {
            _cachingEnabled = enabled;
            AppTools.UserSettings.SetValue(_cachingEnabledValueName, _cachingEnabled);
            AppTools.UserSettings.Flush();

            ReportCachingEnabled();
        }
        private void ReportCachingEnabled()
        {
            // The color tags are Unity rich text, shown colored in the console.
            var enabled = _cachingEnabled ? "<color=green>on</color>" : "<color=red>off</color>";
            AppTools.Console.Log(this, string.Format("Caching is {0}", enabled));
        }
        #endregion
        #region API methods
        /// <summary>
        /// These names also serve as the keys OfflineServerApiRequest switches on and as the labels
        /// in every log line, so renaming one changes both.
        /// </summary>
        public const string LoginRequestName = "Login";
        public const string LoginFacebookRequestName = "LoginFacebook";
        public const string InitSessionInfoRequestName = "InitSession";
        public const string GetPlayerInfoRequestName = "GetPlayerInfo";
        public const string GetMiniGamesConfigRequestName = "GetMiniGamesConfig";
        public const string GetGameConfigRequestName = "GetGameConfig";
        public const string GetStoreConfigRequestName = "GetStoreConfig";
        public const string GetGameResourcesRequestName = "GetGameResources";
        public const string GetSlotConfigRequestName = "GetSlotConfig";
        public const string CollectBonusRequestName = "CollectBonusCredits";
        public const string UpdatePlayerInfoRequestName = "UpdatePlayerInfo";
        public const string SavePlayerInfoExRequestName = "SavePlayerInfoEx";
        public const string UpdateTournamentRequestName = "UpdateTournament";
        public const string GetTournamentInfoRequestName = "GetTournamentInfo";
        public const string VerifyPurchaseRequestName = "VerifyPurchase";
        public const string LogErrorRequestName = "LogError";
        public const string SendTapjoyReferrerDataRequestName = "SendTapjoyReferrerData";
        public const string PingRequestName = "Ping";

        private const string _apiAccessToken = "YOUR_API_ACCESS_TOKEN";
        /// <summary>
        /// Salt length in bytes. EncryptData also uses it as the AES key length (32 bytes, so a
        /// 256-bit key) and as the offset where the ciphertext starts in its output.
        /// </summary>
        private const int _saltSize = 32;
        /// <summary>
        /// PBKDF2 iteration count; decrypting needs the same count, salt and password to rebuild
        /// the same key and IV.
        /// </summary>
        private const int _keyDeriveIterations = 4096;
        /// <summary>
        /// Incremented on the calling thread in UpdatePlayerInfo, so each call gets a distinct,
        /// increasing requestId; the first call sends 1.
        /// </summary>
        private long _requestId;

        /// <summary>
        /// Created and started in one chain because no parameters are needed; it targets the game
        /// server by default.
        /// </summary>
        public IServerRequest Ping()
        {
            return CreateRequest<string>(PingRequestName, "/auth/server-ping")
                .Execute();
        }
        public IServerRequest<string> InitSession()
        {
            var request = CreateRequest<string>(InitSessionInfoRequestName, "/auth/get-version");
            request.AddParam("deviceId", DeviceId);
            request.AddParam("kochavaDeviceId", KochavaDeviceId);
            // Numbers are formatted with the invariant culture so the device locale cannot change
            // the digits or separators that are sent.
            request.AddParam("clientVersion", GameCommonRoot.Version.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            request.AddParam("resourceVersion", GameCommonRoot.ResourceVersion.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            request.AddParam("apiVersion", 3.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            request.Execute();
            return request;
        }
        public IServerRequest<string> Login()
        {
            var request = CreateRequest<string>(LoginRequestName, "/auth/login");

            request.AddParam("apiAccessToken", _apiAccessToken);
            request.AddParam("deviceId", DeviceId);
            request.AddParam("vendorId", VendorId);
            request.AddParam("advertisingId", AdvertisingId);
            request.AddParam("storeId", StoreId);
            // Free-text device fields go through ToJsonString, which escapes quotes, slashes,
            // control and non-ASCII characters; the identifier fields are sent as stored.
            request.AddParam("deviceInfo", ToJsonString(SystemInfo.deviceModel));
            request.AddParam("deviceType", ToJsonString(SystemInfo.deviceType.ToString()));
            request.AddParam("deviceOs", GetPlatformId());
            request.AddParam("clientVersion", ToJsonString(UnityEngine.Application.version));
            request.Execute();
            return request;
        }
        /// <summary>
        /// Sends the same fields as Login plus the Facebook id and token. LogRequest masks
        /// apiAccessTokenFb too, because its key contains "token".
        /// </summary>
        public IServerRequest<string> LoginFacebook(string facebookId, string facebookToken)
        {
            var request = CreateRequest<string>(LoginFacebookRequestName, "/auth/auth-by-fb");

            request.AddParam("apiAccessToken", _apiAccessToken);
            request.AddParam("deviceId", DeviceId);
            request.AddParam("vendorId", VendorId);
            request.AddParam("advertisingId", AdvertisingId);
            request.AddParam("storeId", StoreId);
            request.AddParam("deviceInfo", ToJsonString(SystemInfo.deviceModel));
            request.AddParam("deviceType", ToJsonString(SystemInfo.deviceType.ToString()));
            request.AddParam("deviceOs", GetPlatformId());
            request.AddParam("clientVersion", ToJsonString(UnityEngine.Application.version));
            request.AddParam("facebookId", facebookId);
            request.AddParam("apiAccessTokenFb", facebookToken);
            request.Execute();
            return request;
        }
        public IServerRequest<string> GetPlayerInfo()
        {
            var request = CreateRequest<string>(GetPlayerInfoRequestName, "/user/has-identity");
            // Each session-scoped call reads SessionToken when it is built, so it carries whatever
            // token the subclass holds at that moment.
            request.AddParam("token", SessionToken);
            request.Execute();
            return request;
        }
        public IServerRequest<string> GetGameConfig()
        {
            var request = CreateRequest<string>(GetGameConfigRequestName, "/game/get-game-config");
            request.AddParam("token", SessionToken);
            request.Execute();
            return request;
        }
        public IServerRequest<string> GetStoreConfig()
        {
            var request = CreateRequest<string>(GetStoreConfigRequestName, "/game/get-store-config");
            request.AddParam("token", SessionToken);
            request.Execute();
            return request;
        }
        public IServerRequest<string> GetMiniGamesConfig()
        {
            var request = CreateRequest<string>(GetMiniGamesConfigRequestName, "/game/get-mini-games-config");
            request.AddParam("token", SessionToken);
            request.Execute();
            return request;
        }
        public IServerRequest<AssetBundle> GetGameResources(IAssetBundleInfo bundleInfo)
        {
            // A null bundleInfo selects the lobby bundle, fetched with no hash and crc 0;
            // otherwise the bundle's own name, hash and crc are used.
            if (bundleInfo != null)
            {
                return GetResources<AssetBundle>("assetbundles/" + bundleInfo.Name, bundleInfo.Hash, bundleInfo.Crc);
            }
            else
            {
                return GetResources<AssetBundle>("lobby/gameresources", null, 0);
            }
        }
        public IServerRequest<string> GetSlotConfig(string slotName)
        {
            var request = CreateRequest<string>(GetSlotConfigRequestName, "/game/get-slot-config");
            request.AddParam("token", SessionToken);
            request.AddParam("slotName", slotName);
            request.Execute();
            return request;
        }
        public IServerRequest<AssetBundle> GetSlotResources(IAssetBundleInfo bundleInfo)
        {
            return GetResources<AssetBundle>("assetbundles/" + bundleInfo.Name, bundleInfo.Hash, bundleInfo.Crc);
        }
        /// <summary>
        /// Fetches by name only, with no hash and crc 0, unlike the overload above.
        /// </summary>
        public IServerRequest<AssetBundle> GetSlotResources(string slotName)
        {
            return GetResources<AssetBundle>("assetbundles/" + slotName, null, 0);
        }
        public IServerRequest<string> GetAssetConfig()
        {
            return GetResources<string>("assets.json", null, 0);
        }
        /// <summary>
        /// Every resource fetch uses the GetGameResources request name and the ResourceServer host;
        /// only the subclass's CreateRequest decides what the hash and crc do. If ResourceVersion
        /// prints as 5 on iOS, "assets.json" is requested at "/v5/ios/assets.json".
        /// </summary>
        public IServerRequest<T> GetResources<T>(string resourceName, string hash, uint crc) where T: class
        {
            var request = CreateRequest<T>(GetGameResourcesRequestName, GetResourcePath(resourceName), ServerUrlId.ResourceServer, hash, crc);
            request.Execute();
            return request;
        }
        public IServerRequest<string> CollectBonusCredits(BonusCreditsTypeId bonusType)
        {
            var request = CreateRequest<string>(CollectBonusRequestName, "/user/collect-bonus");
            request.AddParam("token", SessionToken);
            request.AddParam("bonusType", bonusType.ToString());
            request.Execute();
            return request;
        }
        /// <summary>
        /// The JSON build and encryption run on a thread-pool thread. The request is suspended
        /// before Execute, so its coroutine waits in ExecuteWhenResumed until the worker has added
        /// token, data and signature. Execute returns at once, and the request completes only after
        /// both the worker and the transport step have finished.
        /// </summary>
        public IServerRequest<string> UpdatePlayerInfo(long addBalance, IPlayerState playerInfo, IPlayerOperationInfo[] ops = null)
        {
            var request = CreateRequest<string>(UpdatePlayerInfoRequestName, "/user/update-user-state");
            // requestId and sessionId are taken here, on the calling thread, so the payload
            // reflects the moment of the call rather than when the worker runs.
            var requestId = ++_requestId;
            var sessionId = SessionToken;
            request.SetSuspended(true);
            ThreadPool.QueueUserWorkItem(state => {
                var jsonStr = ComposePlayerData(addBalance, playerInfo, ops, requestId, sessionId);

                // EncryptData throws when _encryptKey is null or empty. That throw happens before
                // SetSuspended(false), so the request then stays in its suspended wait;
                // InitEncryptKey has to run first.
                var encryptedData = EncryptData(jsonStr, _encryptKey);
                // The signature covers the plaintext JSON, not the encrypted text.
                var dataSignature = SignData(jsonStr);

                request.AddParam("token", SessionToken);
                request.AddParam("data", encryptedData);
                request.AddParam("signature", dataSignature);
                // Clearing the flag last guarantees all three parameters are in Params before
                // ExecuteInternal can read them.
                request.SetSuspended(false);
            });
            request.Execute();
            return request;
        }
        public IServerRequest LogError(string type, string message, string stackTrace, string context)
        {
            var request = CreateRequest<string>(LogErrorRequestName, "/analytics/log-error");

            request.AddParam("token", SessionToken);
            request.AddParam("deviceId", DeviceId);
            // These values go in raw, without ToJsonString, unlike Login's device fields.
            request.AddParam("deviceInfo", SystemInfo.deviceModel);
            request.AddParam("os", SystemInfo.operatingSystem);
            request.AddParam("clientVersion", UnityEngine.Application.version);
            request.AddParam("type", type);
            request.AddParam("message", message);
            request.AddParam("stackTrace", stackTrace);
            request.AddParam("context", context);
            request.Execute();
            return request;
        }
        public IServerRequest VerifyPurchase(string storeId, string productId, string transactionId, string receipt)
        {
            var request = CreateRequest<string>(VerifyPurchaseRequestName, "/user/verify-purchase");
            request.AddParam("token", SessionToken);
            request.AddParam("storeId", storeId);
            request.AddParam("productId", productId);
            request.AddParam("transactionId", transactionId);
            // The receipt is sent as base64 of its UTF-8 bytes, so any characters travel as plain
            // base64 text; a 3-byte receipt becomes 4 characters.
            request.AddParam("receipt", Convert.ToBase64String(Encoding.UTF8.GetBytes(receipt)));
            request.Execute();
            return request;
        }
        public IServerRequest<string> UpdateTournament(int miniGameId, long winAmount)
        {
            var request = CreateRequest<string>(UpdateTournamentRequestName, "/tournament/update-tournament");
            request.AddParam("token", SessionToken);
            // Both numbers are formatted with the invariant culture, so for example 1500 is sent
            // as "1500" with no group separator.
            request.AddParam("miniGameId", miniGameId.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            request.AddParam("winAmount", winAmount.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            request.Execute();
            return request;
        }
        public IServerRequest<string> GetTournamentInfo(int miniGameId)
        {
            var request = CreateRequest<string>(GetTournamentInfoRequestName, "/tournament/get-tournament-info");
            request.AddParam("token", SessionToken);
            request.AddParam("miniGameId", miniGameId.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            request.Execute();
            return request;
        }
        public IServerRequest SendTapjoyReferrerData(string apiKey, string deviceId, string advertisingId, int isLimitAdTrackingEnabled, string referrer)
        {
            // Goes to the TapjoyServer host with a form-encoded Content-type header.
            // isLimitAdTrackingEnabled is sent as its integer text, so 1 becomes "1".
            var request = CreateRequest<object>(SendTapjoyReferrerDataRequestName, "/v1/sevs", ServerUrlId.TapjoyServer);
            request.SetRequestHeader("Content-type", "application/x-www-form-urlencoded");
            request.AddParam("api_key", apiKey);
            request.AddParam("type", "app");
            request.AddParam("name", "referrer");
            request.AddParam("device_id", deviceId);
            request.AddParam("idfa", advertisingId);
            request.AddParam("idfa_optout", isLimitAdTrackingEnabled.ToString());
            request.AddParam("referrer", referrer);
            request.AddParam("p", "partner");
            request.Execute();
            return request;
        }
        #endregion
        #region Internal methods
        internal string GetUrl(string serverUrl, string methodUrl)
        {
            _tmpStringBuilder.Length = 0;
            _tmpStringBuilder.Append("https://");
            _tmpStringBuilder.Append(serverUrl);
            _tmpStringBuilder.Append(methodUrl);
            return _tmpStringBuilder.ToString();
        }
        internal string GetResourcePath(string resourceName)
        {
            var platformName = GetPlatformId();
            // Builds "/v{version}/{platform}/{name}". The platform segment comes from
            // GetPlatformId, so every unlisted platform reads from the "windows" folder.
            return string.Format("/v{0}/{1}/{2}", GameCommonRoot.ResourceVersion.ToString(), platformName, resourceName);
        }
        /// <summary>
        /// The first pair is preceded by '?', the rest by '&amp;', in dictionary enumeration order,
        /// and keys and values are appended exactly as stored. For example, {a:1, b:2} gives
        /// "url?a=1&amp;b=2"; null or empty params return url unchanged.
        /// </summary>
        internal string GetGetUrl(string url, Dictionary<string, string> requestParams)
        {
            bool isFirst = true;
            _tmpStringBuilder.Length = 0;
            _tmpStringBuilder.Append(url);
            if (requestParams != null)
            {
                foreach (var pair in requestParams)
                {
                    if (isFirst)
                    {
                        _tmpStringBuilder.Append('?');
                        isFirst = false;
                    }
                    else
                    {
                        _tmpStringBuilder.Append('&');
                    }
                    _tmpStringBuilder.Append(pair.Key);
                    _tmpStringBuilder.Append('=');
                    _tmpStringBuilder.Append(pair.Value);
                }
            }
            return _tmpStringBuilder.ToString();
        }
        /// <summary>
        /// Logs only in debug mode. Any parameter whose key contains "token" in any case (token,
        /// apiAccessToken, apiAccessTokenFb) is printed as "***".
        /// </summary>
        internal void LogRequest(string requestName, string requestType, string url, Dictionary<string, string> requestParams)
        {
            if (Settings.IsDebugMode)
            {
                _tmpStringBuilder.Length = 0;
                _tmpStringBuilder.AppendFormat("<b><color=#008000ff>{0} {1} request</color></b>, URL='{2}'", requestName, requestType, url);
                if (requestParams != null)
                {
                    foreach (var param in requestParams)
                    {
                        var value = param.Key.IndexOf("token", StringComparison.OrdinalIgnoreCase) >= 0 ? "***" : param.Value;
                        _tmpStringBuilder.AppendFormat(", {0}='{1}'", param.Key, value);
                    }
                }
                AppTools.Console.Log(this, _tmpStringBuilder.ToString());
            }
        }
        internal void Log(string requestName, string str)
        {
            if (Settings.IsDebugMode)
            {
                AppTools.Console.Log(this, "<b><color=#008000ff>{0}</color></b>: {1}", requestName, str);
            }
        }
        internal void LogResponse(string requestName, string response)
        {
            if (Settings.IsDebugMode)
            {
                AppTools.Console.Log(this, "<b><color=#B36500FF>{0} response</color></b>: '{1}'", requestName, response);
            }
        }
        internal void LogRequestState(IServerRequest request)
        {
            // Warns only for failed requests that carry a StatusText, so a failure with an empty
            // StatusText is not logged.
            if (Settings.IsDebugMode && request.Status == AsyncOperationStatusId.Failed && !string.IsNullOrEmpty(request.StatusText))
            {
                AppTools.Console.LogWarning(this, string.Format("<b><color=#B36500FF>{0}</color></b> error: {1}", request.Name, request.StatusText));
            }
        }
        #endregion
        #region Protected members
        protected IGameSettings Settings { get; private set; }
        protected string DeviceId { get; private set; }
        protected string KochavaDeviceId { get; private set; }
        protected string VendorId { get; private set; }
        protected string AdvertisingId { get; private set; }
        protected string StoreId { get; private set; }

        /// <summary>
        /// The password is StoreId, DeviceId, platform id, the given token and the app version
        /// concatenated in that order; changing any part or the order changes the derived AES key.
        /// </summary>
        protected void InitEncryptKey(string token)
        {
            _encryptKey = StoreId + DeviceId + GetPlatformId() + token + UnityEngine.Application.version;
        }
        protected void TriggerServerStatusChanged(bool online)
        {
            // Copies the delegate to a local first, so an unsubscribe between the null check and
            // the call cannot null it.
            var handler = _serverOnlineStatusChanged;
            if (handler != null)
            {
                handler(this, new ServerStatusEventArgs { IsOnline = online });
            }
        }
        /// <summary>
        /// Factory that subclasses implement. With the defaults, most API methods target GameServer
        /// with no hash and crc 0.
        /// </summary>
        protected abstract ServerApiRequest<T> CreateRequest<T>(string methodName, string methodUrl, ServerUrlId urlType = ServerUrlId.GameServer, string hash = null, uint crc = 0) where T: class;
        #endregion
        #region Private members
        /// <summary>
        /// Hand-builds the JSON. For requestId 7, sessionId "abc", addBalance 100 and no ops, it
        /// starts {"header":{"requestId":7,"sessionId":"abc"},"data":{"addBalance":100, and ends
        /// with "history":[]}}.
        /// </summary>
        private static string ComposePlayerData(long addBalance, IPlayerState playerInfo, IPlayerOperationInfo[] ops, long requestId, string sessionId)
        {
            bool isFirst = true;
            var sb = new StringBuilder(256);
            sb.Append("{\"header\":{");
            sb.AppendFormat("\"requestId\":{0},", requestId.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            sb.AppendFormat("\"sessionId\":\"{0}\"", sessionId);
            sb.Append("},\"data\":{");
            sb.AppendFormat("\"addBalance\":{0},", addBalance.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            sb.AppendFormat("\"balance\":{0},", playerInfo.Balance.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            sb.AppendFormat("\"piggyBalance\":{0},", playerInfo.PiggyBalance.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            sb.AppendFormat("\"level\":{0},", playerInfo.Level.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            sb.AppendFormat("\"xp\":{0},", playerInfo.Xp.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            sb.AppendFormat("\"spinsCount\":{0},", playerInfo.SpinsCount.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            sb.Append("\"history\":[");
            // A null ops array is treated as empty, giving "history":[].
            foreach (var op in ops ?? new IPlayerOperationInfo[0])
            {
                if (isFirst)
                {
                    isFirst = false;
                }
                else
                {
                    sb.Append(',');
                }
                sb.Append('{');
                // The timestamp uses a fixed invariant format with 24-hour time, for example
                // "2000-01-31 13:05:09".
                sb.AppendFormat("\"timestamp\":\"{0}\",", op.Timestamp.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                sb.AppendFormat("\"operation\":\"{0}\",", op.OperationId.ToString());
                sb.AppendFormat("\"addBalance\":{0},", op.BalanceChange.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                // Only the comment passes through ToJsonString; sessionId, productId, currency,
                // transactionId and store are inserted as they are.
                sb.AppendFormat("\"comment\":\"{0}\",", ToJsonString(op.Comment));
                sb.AppendFormat("\"balance\":{0},", op.PlayerState.Balance.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                sb.AppendFormat("\"level\":{0},", op.PlayerState.Level.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                sb.AppendFormat("\"xp\":{0},", op.PlayerState.Xp.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                sb.AppendFormat("\"spinsCount\":{0}", op.PlayerState.SpinsCount.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                // Purchase fields are added only when the operation is a Purchase, the object
                // implements IPlayerPurchaseInfo and ProductId is non-empty.
                if (op.OperationId == PlayerOperationId.Purchase && op is IPlayerPurchaseInfo)
                {
                    var purchaseInfo = op as IPlayerPurchaseInfo;
                    if (!string.IsNullOrEmpty(purchaseInfo.ProductId))
                    {
                        sb.AppendFormat(",\"productId\":\"{0}\"", purchaseInfo.ProductId);
                        sb.AppendFormat(",\"price\":{0}", purchaseInfo.Price.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                        sb.AppendFormat(",\"currency\":\"{0}\"", purchaseInfo.CurrencyCode);
                        sb.AppendFormat(",\"transactionId\":\"{0}\"", purchaseInfo.TransactionId);
                        sb.AppendFormat(",\"store\":\"{0}\"", purchaseInfo.StoreId);
                        sb.AppendFormat(",\"isSandbox\":{0}", purchaseInfo.IsSandbox ? "true" : "false");
                    }
                }
                sb.Append('}');
            }
            // Closes the history array, the data object and the root object.
            sb.Append("]}}");
            return sb.ToString();
        }
        /// <summary>
        /// Returns base64 of the 32-byte random salt followed by the AES ciphertext. A 100-byte
        /// UTF-8 payload pads to 112 bytes, so 32 + 112 = 144 bytes, which becomes 192 base64
        /// characters.
        /// </summary>
        private static string EncryptData(string data, string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new InvalidOperationException("Invalid encryption key");
            }
            // A fresh random salt is generated on every call, so identical data encrypts
            // differently each time. The first 32 derived bytes become the key and the next 16 the
            // IV.
            var derivedPass = new Rfc2898DeriveBytes(key, _saltSize, _keyDeriveIterations);
            var salt = derivedPass.Salt;
            var keyBytes = derivedPass.GetBytes(_saltSize);
            var ivBytes = derivedPass.GetBytes(16);//for 128 bits should be 16 bytes => 128/8
            // AesManaged defaults to CBC mode with PKCS7 padding, which is where the padding to
            // whole 16-byte blocks comes from.
            using (var algo = new AesManaged())
            {
                using (var encryptor = algo.CreateEncryptor(keyBytes, ivBytes))
                {
                    using (var ms = new MemoryStream())
                    {
                        using (
                            var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write)
                            )
                        {
                            // We encode this in UTF8.
                            // https://msdn.microsoft.com/en-us/library/system.io.streamwriter(v=vs.85).aspx
                            // StreamWriter.Encoding Property defaulted to UTF8...
                            // so do not need to explicitly use UTF8.
                            using (var sw = new StreamWriter(cs))
                            {
                                // Disposing the writer closes the CryptoStream, which writes the
                                // final padded block. ms.ToArray is read only after that, so the
                                // last block is included; ToArray still works on the closed
                                // MemoryStream.
                                sw.Write(data);
                            }
                        }
                        var buffer = ms.ToArray();
                        // The salt array is grown and the ciphertext copied in after its first 32
                        // bytes, so the salt leads the output.
                        Array.Resize(ref salt, salt.Length + buffer.Length);
                        Array.Copy(buffer, 0, salt, _saltSize, buffer.Length);
                        return Convert.ToBase64String(salt);
                    }
                }
            }
        }
 
        /// <summary>
        /// Base64 of the SHA-1 hash of the UTF-8 text: 20 hash bytes become 28 characters.
        /// </summary>
        private static string SignData(string data)
        {
            var sha1 = SHA1.Create();
            var bytes = Encoding.UTF8.GetBytes(data);
            return Convert.ToBase64String(sha1.ComputeHash(bytes));
        }
        /// <summary>
        /// Any platform not listed here, including the editors, reports "windows". That value feeds
        /// Login, GetResourcePath and the encryption key.
        /// </summary>
        private string GetPlatformId()
        {
            switch (UnityEngine.Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    return "ios";
                case RuntimePlatform.OSXPlayer:
                    return "mac";
                case RuntimePlatform.Android:
                    return "android";
                default:
                    return "windows";
            }
        }
        private string GetQualityId(AssetQualityId quality)
        {
            // Only Low maps to "lq"; every other quality maps to "hq".
            switch (quality)
            {
                case AssetQualityId.Low:
                    return "lq";

                default:
                    return "hq";
            }
        }
        private static string ToJsonString(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }

            var result = new StringBuilder(s.Length);
            foreach (var c in s)
            {
                if (c < ' ' || 127 < c)
                {
                    // Replace non-printable or non-ASCII characters with "\\u" + Hex
                    result.Append("\\u");
                    result.Append(((int)c).ToString("x4", System.Globalization.NumberFormatInfo.InvariantInfo));
                }
                else if (c == '/')
                    result.Append("\\/");
                else if (c == '\"')
                    result.Append("\\\"");
                else if (c == '\\')
                    result.Append("\\\\");
                else if (c == '\n')
                    result.Append("\\n");
                else if (c == '\r')
                    result.Append("\\r");
                else if (c == '\t')
                    result.Append("\\t");
                else if (c == '\b')
                    result.Append("\\b");
                else if (c == '\f') // form feed
                    result.Append("\\f");
                else
                    result.Append(c);
            }
            return result.ToString();
        }
        #endregion
    }
    /// <summary>
    /// Shared state and run loop for every request: status, parameters, headers and a coroutine
    /// that waits while suspended, then runs the subclass's ExecuteInternal.
    /// </summary>
    internal abstract class ServerApiRequest : IServerRequest
    {
        #region IServerRequest implementation
        public AsyncOperationStatusId Status { get; protected set; }
        public string StatusText { get; protected set; }
        public abstract float Progress { get; }
        public bool IsCompleted
        {
            // Running counts as not completed; only Success and Failed end a request.
            get { return Status == AsyncOperationStatusId.Success || Status == AsyncOperationStatusId.Failed; }
        }
        public bool IsCompletedSuccessfully
        {
            get { return Status == AsyncOperationStatusId.Success; }
        }
        public bool IsTransportError { get; protected set; }
        /// <summary>
        /// A WaitUntil over IsCompleted, so a coroutine can yield this object to resume once the
        /// request has finished.
        /// </summary>
        public object WaitHandle
        {
            get { return _waitHandle; }
        }
        public string Name { get; private set; }
        #endregion
        #region Public members
        public ServerApi ServerApi { get; private set; }
        public string Url { get; private set; }
        public Dictionary<string, string> Params { get; private set; }

        public void AddParam(string name, string value)
        {
            // The indexer overwrites, so adding the same name twice keeps the last value.
            Params[name] = value;
        }
        public void SetRequestHeader(string name, string value)
        {
            Headers[name] = value;
        }
        public void SetSuspended(bool suspended)
        {
            _suspended = suspended;
        }
        public IServerRequest Execute()
        {
            // Status is set to Running before the coroutine starts, so IsCompleted is false from
            // the moment Execute returns.
            Status = AsyncOperationStatusId.Running;
            ServerApi.StartCoroutine(ExecuteWhenResumed());
            return this;
        }
        #endregion
        #region Protected members
        protected Dictionary<string, string> Headers { get; private set; }
        protected abstract System.Collections.IEnumerator ExecuteInternal();
        protected ServerApiRequest(ServerApi serverApi, string methodName, string url)
        {
            ServerApi = serverApi;
            Name = methodName;
            Url = url;
            Params = new Dictionary<string, string>();
            Headers = new Dictionary<string, string>();
            StatusText = string.Empty;
            // The lambda is evaluated again on each check, so the handle follows Status as it
            // changes.
            _waitHandle = new WaitUntil(() => IsCompleted);
        }
        #endregion
        #region Private members
        private readonly object _waitHandle;
        /// <summary>
        /// Volatile because UpdatePlayerInfo's worker thread clears it while the coroutine reads
        /// it.
        /// </summary>
        private volatile bool _suspended;
        private System.Collections.IEnumerator ExecuteWhenResumed()
        {
            // Polls once per frame until resumed.
            while (_suspended)
            {
                yield return null;
            }
            var routine = ExecuteInternal();
            // Steps the subclass enumerator by hand and forwards each yielded value, so Unity
            // still honors its yield instructions such as load operations.
            while (routine.MoveNext())
            {
                yield return routine.Current;
            }
        }
        #endregion
    }
    internal abstract class ServerApiRequest<T>: ServerApiRequest, IServerRequest<T> where T: class
    {
        #region IServerRequest implementation
        public T Result { get; protected set; }
        #endregion
        #region Protected members
        /// <summary>
        /// The full URL is built once here from host and method path, using ServerApi.GetUrl.
        /// </summary>
        public ServerApiRequest(ServerApi serverApi, string methodName, string serverUrl, string methodUrl) : base(serverApi, methodName, serverApi.GetUrl(serverUrl, methodUrl))
        {
        }
        #endregion
    }
}
