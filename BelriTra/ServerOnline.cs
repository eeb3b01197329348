/*
 * Talks to the live game server through Unity's WWW: every server call becomes an
 * OnlineServerApiRequest aimed at the address read from the process environment, whose
 * ExecuteInternal yields on the WWW until it finishes. Each finished request reports back to its
 * OnlineServerApi. The owner takes the session token from a login answer and re-keys the
 * encryption with it. It also raises the status change whenever the server goes from answering to
 * silent or back. Offline mode is a one-way flag that makes IsServerOnline false whatever the
 * requests report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PrineFen.Foundation;
using PrineFen.Foundation.Serialization;

namespace BelriTra
{
    internal sealed class OnlineServerApi : ServerApi
    {
        #region Public members
        /// <summary>
        /// The setting that holds the game, resource and Tapjoy servers' address (host:port, no scheme).
        /// </summary>
        public const string ServerUrlSettingName = "BELRITRA_SERVER_URL";
        public static string ConfiguredServerUrl
        {
            // Null when the variable is not set; the _serverUrl field then falls back to an empty
            // address.
            get { return Environment.GetEnvironmentVariable(ServerUrlSettingName); }
        }
        #endregion
        #region Overridden members
        public override string Name
        {
            get { return "ServerApi.Online"; }
        }
        public override string ServerUrl
        {
            get { return _serverUrl; }
        }
        public override string SessionToken
        {
            get { return _sessionToken; }
        }
        public override bool IsServerOnline
        {
            // _isOnline starts false, so the server counts as offline until a first request has
            // been answered.
            get { return _isOnline && !_isOfflineMode; }
        }
        public override bool IsOfflineMode
        {
            get { return _isOfflineMode; }
        }
        public override void Initialize(IGameSettings settings, string deviceId, string kochavaDeviceId, string vendorId, string advertisingId, string storeId)
        {
            base.Initialize(settings, deviceId, kochavaDeviceId, vendorId, advertisingId, storeId);
            // Until a login gives a token, player updates are encrypted without one (and refused).
            InitEncryptKey(_sessionToken);
        }
        public override void SetOfflineMode()
        {
            _isOfflineMode = true;
        }
        public override IAsyncOperation UpdateOnlineStatus()
        {
            return Ping();
        }
        protected override ServerApiRequest<T> CreateRequest<T>(string methodName, string methodUrl, ServerUrlId urlType, string hash, uint crc)
        {
            return new OnlineServerApiRequest<T>(this, methodName, ServerUrl, methodUrl, hash, crc);
        }
        #endregion
        #region Internal members
        /// <summary>
        /// A request got an answer (answered) or none (transport error); a login's answer starts the session.
        /// </summary>
        internal void OnRequestCompleted(ServerApiRequest request, bool answered, string text)
        {
            // Only a successful answer to either login request replaces the token; any other
            // request leaves it as it is.
            if (request.IsCompletedSuccessfully && (request.Name == LoginRequestName || request.Name == LoginFacebookRequestName))
            {
                var root = Json.DeserializeNode(text);
                // A null root or a missing token attribute gives an empty token, which is then
                // used for the key just as at start.
                _sessionToken = root != null ? root.Attributes.GetString("token", string.Empty) : string.Empty;
                InitEncryptKey(_sessionToken);
            }
            // The event fires only on a change, so a run of answered requests raises it once; the
            // first answered request raises it with true because _isOnline starts false.
            if (_isOnline != answered)
            {
                _isOnline = answered;
                TriggerServerStatusChanged(answered);
            }
        }
        #endregion
        #region Private members
        private readonly string _serverUrl = ConfiguredServerUrl ?? string.Empty;
        private string _sessionToken = string.Empty;
        private bool _isOnline;
        private bool _isOfflineMode;
        #endregion
    }
    internal sealed class OnlineServerApiRequest<T> : ServerApiRequest<T> where T : class
    {
        #region Overridden members
        public override float Progress
        {
            get { return IsCompleted ? 1 : (_www != null ? _www.progress : 0); }
        }
        protected override IEnumerator ExecuteInternal()
        {
            if (Headers.Count > 0)
            {
                // A request with headers posts its params as a form.
                ServerApi.LogRequest(Name, "POST", Url, Params);
                var form = new WWWForm();
                foreach (var param in Params)
                {
                    form.AddField(param.Key, param.Value);
                }
                _www = new WWW(Url, form.data, Headers);
            }
            else
            {
                ServerApi.LogRequest(Name, "GET", Url, Params);
                var escapedParams = new Dictionary<string, string>();
                foreach (var param in Params)
                {
                    escapedParams[param.Key] = WWW.EscapeURL(param.Value ?? string.Empty);
                }
                var url = ServerApi.GetGetUrl(Url, escapedParams);
                bool isBundle = typeof(T) == typeof(AssetBundle);
                // A bundle request with a hash goes through Unity's cache when caching is on, so a
                // bundle already stored under that hash and CRC loads without downloading;
                // anything else is a plain GET.
                _www = isBundle && !string.IsNullOrEmpty(_hash) && ServerApi.CachingEnabled ? WWW.LoadFromCacheOrDownload(url, Hash128.Parse(_hash), _crc) : new WWW(url);
            }
            yield return _www;

            // Any HTTP status means the server answered; only no answer at all is a transport error.
            bool answered = _www.responseHeaders.ContainsKey("STATUS");
            if (string.IsNullOrEmpty(_www.error))
            {
                // The cast through object lets one line serve both result types; as T yields null
                // when the result is not a T.
                Result = (typeof(T) == typeof(AssetBundle) ? (object)_www.assetBundle : _www.text) as T;
                ServerApi.LogResponse(Name, Result is AssetBundle ? "<assetbundle>" : _www.text);
                Status = AsyncOperationStatusId.Success;
            }
            else
            {
                // A failure with a STATUS header is a server error whose body becomes StatusText;
                // without one the WWW error message is kept instead.
                IsTransportError = !answered;
                StatusText = answered ? _www.text : _www.error;
                Status = AsyncOperationStatusId.Failed;
            }
            if (answered || IsTransportError)
            {
                // Reporting lets the owner update its online state and pick up a login token
                // before the WWW is disposed below.
                _owner.OnRequestCompleted(this, answered, _www.text);
            }
            _www.Dispose();
            ServerApi.LogRequestState(this);
        }
        #endregion
        #region Private members
        private readonly OnlineServerApi _owner;
        private readonly string _hash;
        private readonly uint _crc;
        private WWW _www;
        #endregion
        #region Init/close
        /// <summary>
        /// The owner is kept as the concrete type so completion can be reported through its
        /// internal OnRequestCompleted.
        /// </summary>
        public OnlineServerApiRequest(OnlineServerApi serverApi, string methodName, string serverUrl, string methodUrl, string hash, uint crc) : base(serverApi, methodName, serverUrl, methodUrl)
        {
            _owner = serverApi;
            _hash = hash;
            _crc = crc;
        }
        #endregion
    }
}
