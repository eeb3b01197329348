using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.Purchasing;


namespace BelriTra
{
    public sealed class GameRoot : UnityAppRoot, IGameDeepLinkProcessor, IGameEventHandler, IGameServices, IGameTools, IGameSharedUi
    {
		private const string _deepLinkPrefix = "gsnvds://";
		private const string _deepLinkAction = "action";
		private const string _deepLinkActionAddCredits = "addcredits";
		private const string _deepLinkActionMoveto = "moveto";
		private const string _deepLinkActionOpenurl = "openurl";
		private const string _deepLinkActionLinkfacebook = "linkfacebook";
		private const string _deepLinkActionBuyProduct = "buyproduct";
		private const string _deepLinkActionNotificationprompt = "notificationprompt";
		private const string _deepLinkArgLocation = "location";
		private const string _deepLinkArgUrl = "url";
		private const string _deepLinkArgProductId = "productid";
		private const string _deepLinkArgCredits = "credits";
		private DeepLinkInfo _deepLinkData = new DeepLinkInfo();

        private enum DeepLinkActionId
        {
            None = 0,
            AddCredits = 1,
            Purchase = 2,
            MoveTo = 3,
            OpenPopup = 4,
            OpenUrl = 5,
            LinkFacebook = 6,
            IosNotificationPrompt = 7,
        }

        private struct DeepLinkInfo
        {
            public DeepLinkActionId ActionId;
            public object Args;
            public string DeepLink;
        }

        public bool ProcessDeeplink(string deepLink, IAppStateSwitcher stateManager)
        {
            try
            {
                if (!string.IsNullOrEmpty(deepLink))
                {
                    string s = deepLink.Trim();
                    DeepLinkInfo info = new DeepLinkInfo();
                    AppTools.Console.Log(this, "Deep link: " + deepLink);
                    if (s.StartsWith(_deepLinkPrefix, StringComparison.OrdinalIgnoreCase))
                    {
						TrackEvent(GameEventId.DeepLink, new DataEventArgs<string>(deepLink));
                        info = ParseDeepLink(s);
                    }
                    else
                    {
                        info = ParseActionAddCredits(s, deepLink);
                    }
                    if(info.ActionId != DeepLinkActionId.None)
                    {
                        if (IsInitialized)
                        {
                            return ProcessDeeplink(info, stateManager);
                        }
                        else
                        {
                            _deepLinkData = info;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ProcessException(e, deepLink);
            }
            return false;
        }

        public bool ProcessDeeplink(IAppStateSwitcher stateManager)
        {
            bool isDone = false;
            try
            {
                if (_deepLinkData.ActionId != DeepLinkActionId.None)
                {
                    isDone = ProcessDeeplink(_deepLinkData, stateManager);
                }
            }
            catch (Exception e)
            {
                ProcessException(e);
            }
            finally
            {
                _deepLinkData = new DeepLinkInfo();
            }
            return isDone;
        }

        private bool ProcessDeeplink(DeepLinkInfo deepLinkData, IAppStateSwitcher stateManager)
        {
            switch (deepLinkData.ActionId)
            {
                case DeepLinkActionId.AddCredits:
                    if(deepLinkData.Args is long)
                    {
                        _gameInfo.Player.AddBalance((long)deepLinkData.Args, PlayerOperationId.PromotionalRewards, deepLinkData.DeepLink);
                        return true;
                    }
                    break;
                case DeepLinkActionId.MoveTo:
                    string location = deepLinkData.Args as string;
                    if (!string.IsNullOrEmpty(location))
                    {
                        if(location == "lobby")
                        {
                            if(!LobbyState.IsStateActive)
                            {
                                if(stateManager != null)
                                {
                                    stateManager.SetState<LobbyState>(new LobbyStateArgs(false));
                                }
                                else
                                {
                                    AppTools.StateManager.SetState<LobbyState>(new LobbyStateArgs(false));
                                }
                            }
                            return true;
                        }
                        else
                        {
                            return OpenMiniGame(location, stateManager);
                        }
                    }
                    break;
                case DeepLinkActionId.OpenPopup:
                    string popupName = deepLinkData.Args as string;
                    if (!string.IsNullOrEmpty(popupName))
                    {
                        if (popupName == "store")
                        {
                            if (!StoreState.IsStateActive)
                            {
                                if (stateManager != null)
                                {
                                    stateManager.PushState<StoreState>();
                                }
                                else
                                {
                                    AppTools.StateManager.PushState<StoreState>();
                                }
                            }
                            return true;
                        }
                        else if (popupName == "piggybank")
                        {
                            if (!PiggyBankState.IsStateActive)
                            {
                                if (stateManager != null)
                                {
                                    stateManager.PushState<PiggyBankState>();
                                }
                                else
                                {
                                    AppTools.StateManager.PushState<PiggyBankState>();
                                }
                            }
                            return true;
                        }
                    }
                    break;
                case DeepLinkActionId.OpenUrl:
                    string url = deepLinkData.Args as string;
                    if (!string.IsNullOrEmpty(url))
                    {
                        url = WWW.UnEscapeURL(url);
                        Application.OpenURL(url);
                        return true;
                    }
                    break;
                case DeepLinkActionId.Purchase:
                    string product = deepLinkData.Args as string;
                    if(!string.IsNullOrEmpty(product))
                    {
                        Purchase(product, true);
                        return true;
                    }
                    break;
                case DeepLinkActionId.LinkFacebook:
                    if (!_facebookApi.IsLoggedIn && Application.isMobilePlatform)
                    {
                        StartCoroutine(LinkFacebook());
                    }
                    break;
                case DeepLinkActionId.IosNotificationPrompt:
                    break;
            }

            return false;
        }

        private DeepLinkInfo ParseDeepLink(string deepLink)
        {
            Dictionary<string, string> argMap = new Dictionary<string, string>(4, StringComparer.OrdinalIgnoreCase);
            string[] args = deepLink.Remove(0, _deepLinkPrefix.Length).Split('?');
            if (args != null)
            {
                foreach (string item in args)
                {
                    int pos = item.IndexOf('=');
                    if (pos > 0)
                    {
                        string key = item.Substring(0, pos);
                        string value = item.Substring(pos + 1);
                        if (!argMap.ContainsKey(key))
                        {
                            argMap.Add(key, value);
                        }
                    }
                }

                return ParseDeeplinkArgs(argMap, deepLink);
            }
            else
            {
                AppTools.Console.Log(this, "Deep link has an invalid format and will be ignored: " + deepLink);
            }

            return new DeepLinkInfo();
        }

        private DeepLinkInfo ParseDeeplinkArgs(IDictionary<string, string> argMap, string deepLink)
        {
            if (argMap.ContainsKey(_deepLinkAction))
            {
                switch (argMap[_deepLinkAction].ToLowerInvariant())
                {
                    case _deepLinkActionMoveto:
                        string location;
                        if (argMap.TryGetValue(_deepLinkArgLocation, out location))
                            return ParseActionMoveTo(location.ToLowerInvariant());
                        break;
                    case _deepLinkActionOpenurl:
                        string url;
                        if (argMap.TryGetValue(_deepLinkArgUrl, out url))
                            return ParseActionOpenUrl(url);
                        break;
                    case _deepLinkActionBuyProduct:
                        string product;
                        if (argMap.TryGetValue(_deepLinkArgProductId, out product))
                            return ParseActionBuyProduct(product);
                        break;
                    case _deepLinkActionAddCredits:
                        string credits;
                        if (argMap.TryGetValue(_deepLinkArgCredits, out credits))
                            return ParseActionAddCredits(credits, deepLink);
                        break;
                    case _deepLinkActionLinkfacebook:
                        return new DeepLinkInfo() { ActionId = DeepLinkActionId.LinkFacebook };
                    case _deepLinkActionNotificationprompt:
                        return new DeepLinkInfo() { ActionId = DeepLinkActionId.IosNotificationPrompt };
                }
            }
            return new DeepLinkInfo();
        }

        private DeepLinkInfo ParseActionMoveTo(string location)
        {
            if (!string.IsNullOrEmpty(location))
            {
                if(location == "store" || location == "piggybank")
                {
                    return new DeepLinkInfo() { ActionId = DeepLinkActionId.OpenPopup, Args = location };
                }
                else
                {
                    return new DeepLinkInfo() { ActionId = DeepLinkActionId.MoveTo, Args = location };
                }
            }
            return new DeepLinkInfo();
        }

        private DeepLinkInfo ParseActionOpenUrl(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                return new DeepLinkInfo() { ActionId = DeepLinkActionId.OpenUrl, Args = url };
            }
            return new DeepLinkInfo();
        }

        private DeepLinkInfo ParseActionBuyProduct(string productId)
        {
            if (!string.IsNullOrEmpty(productId))
            {
                return new DeepLinkInfo() { ActionId = DeepLinkActionId.Purchase, Args = productId };
            }
            return new DeepLinkInfo();
        }

        private DeepLinkInfo ParseActionAddCredits(string credits, string deepLink)
        {
            long amount;
            if (!string.IsNullOrEmpty(credits) && long.TryParse(credits, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, NumberFormatInfo.InvariantInfo, out amount))
            {
                return new DeepLinkInfo() { ActionId = DeepLinkActionId.AddCredits, Args = amount, DeepLink = deepLink };
            }
            return new DeepLinkInfo();
        }

        private IEnumerator LinkFacebook()
        {
            IAsyncOperation loginProcess = FacebookLogin();
            yield return loginProcess.WaitHandle;
            if (loginProcess.IsCompletedSuccessfully)
            {
                _upperHud.SyncContent(_gameInfo.Player); //update upper hud avatar
            }
        }

		private void onDeeplink(string deeplink)
		{
			var argsSeparator = "?";
			int idx = deeplink.IndexOf(argsSeparator);
			if (idx >= 0) {
				string url = _deepLinkPrefix + deeplink.Substring (idx);
				ProcessDeeplink (url, null);
			}
		}



		private static Dictionary<GameEventId, string> _eventNames = new Dictionary<GameEventId, string>
		{
			{ GameEventId.AppStart, "AppStart" },
			{ GameEventId.PlayerLevelUp, "LevelUp" },
			{ GameEventId.PlayerOutOfTokens, "OutOfTokens" },
			{ GameEventId.StoreClose, "CloseStore" },
			{ GameEventId.LobbyEnter, "LobbyEnter" },
			{ GameEventId.MiniGameEnter, "MiniGameEnter" },
			{ GameEventId.ReturnToLobby, "ReturnToLobby" },
			{ GameEventId.HourlyBonusCollected, "HourlyBonusCollect" },
			{ GameEventId.PlayerLogin, "UserLogin" },
			{ GameEventId.PlayerLoginSuccess, "UserLoginSuccess" },
			{ GameEventId.StorePurchaseComplete, "Purchase" },
			{ GameEventId.StorePurchaseInitiated, "IAPPackageSelect" }
		};

		public static string GetEventName(GameEventId eventId)
		{
			string eventName;
			if (_eventNames.TryGetValue (eventId, out eventName))
			{
				return eventName;
			}
			return eventId.ToString ();
		}
        
        public void SetUserIdentity(string userId)
        {
            try
            {
                _tapjoyManager.SetUserIdentity(userId);
            }
            catch (Exception e)
            {
                ProcessException(e, "SetUserIdentity() unexpected exception");
            }
            try
            {
                _kochavaManager.SetUserIdentity(userId);
            }
            catch (Exception e)
            {
                ProcessException(e, "SetUserIdentity() unexpected exception");
            }
            try
            {
                _unityAnalytics.SetUserIdentity(userId);
            }
            catch (Exception e)
            {
                ProcessException(e, "SetUserIdentity() unexpected exception");
            }
        }

        public void TrackEvent(GameEventId eventId, EventArgs args)
        {
            AppTools.Console.Log(this, "<color=cyan>Event</color> triggered: {0}", eventId);
            try
            {
                _unityAnalytics.TrackEvent(eventId, args);
            }
            catch (Exception e)
            {
                ProcessException(e, "TrackEvent() unexpected exception");
            }
            try
            {
                _tapjoyManager.TrackEvent(eventId, args);
            }
            catch (Exception e)
            {
                ProcessException(e, "TrackEvent() unexpected exception");
            }
            try
            {
                _kochavaManager.TrackEvent(eventId, args);
            }
            catch (Exception e)
            {
                ProcessException(e, "TrackEvent() unexpected exception");
            }
        }


        private ILobbyResources _lobbyResources;
        private IAssetCacheManager _assetCacheManager;
        private IServerApi _serverApi;
        private IFacebookApi _facebookApi;
        private IPurchaseManager _purchaseManager;
        private ITapjoyManager _tapjoyManager;
        private INotificationManager _notificationManager;
        private IKochavaManager _kochavaManager;
        private IUnityAnalytics _unityAnalytics;
        private ServerUpdater _serverSyncHelper;
        private IEnumerator _syncBalance;
        private bool _isAppStartFromPushNotification = false;

        public ILobbyResources LobbyResources { get { return _lobbyResources; } }
        public IAssetCacheManager AssetCacheManager { get { return _assetCacheManager; } }
        public IServerApi ServerApi { get { return _serverApi; } }
        public IFacebookApi FacebookApi { get { return _facebookApi; } }
        public IPurchaseManager PurchaseManager { get { return _purchaseManager; } }
        public ITapjoyManager TapjoyManager { get { return _tapjoyManager; } }
        public INotificationManager NotificationManager { get { return _notificationManager; } }

        private void InitServices(GameObject serviceRoot)
        {
            _serverApi = ServerApiRoot.InitializeServerApi(serviceRoot);
            _serverApi.Initialize(_gameInfo.Settings, DeviceId, global::Kochava.GetKochavaDeviceId(), VendorId, AdvertisingId, StoreId);

            _facebookApi = serviceRoot.CreateServiceManager<FacebookController>();

            _purchaseManager = serviceRoot.CreateServiceManager<PurchaseManager>();
            _purchaseManager.PurchaseInitiated += OnPurchaseInitiated;
            _purchaseManager.PurchaseSuccess += OnPurchaseSuccess;
            _purchaseManager.PurchaseFailed += OnPurchaseFailed;
            _purchaseManager.PurchaseValidationFailed += OnPurchaseValidationFailed;
            _purchaseManager.Initialize(AppTools.Console, _gameInfo.Store, _serverApi, this);

            _tapjoyManager = serviceRoot.CreateServiceManager<TapjoyManager>();
            _tapjoyManager.ContentDismissed += OnTapjoyContentDismissed;
            _tapjoyManager.DeepLinkRequested += OnTapjoyDeepLinkRequested;
            _tapjoyManager.RewardRequested += OnTapjoyRewardRequested;
            _tapjoyManager.PurchaseRequested += OnTapjoyPurchaseRequested;
            _tapjoyManager.Connected += OnTapjoyConnectSuccess;
            _tapjoyManager.Initialize(_serverApi, _gameInfo.IsFirstLaunch, _purchaseManager);

            _kochavaManager = serviceRoot.CreateServiceManager<KochavaManager>();
            _kochavaManager.Initialize(_gameInfo.IsFirstLaunch);

            _unityAnalytics = serviceRoot.CreateServiceManager<UnityAnalytics>();

            _notificationManager = serviceRoot.CreateServiceManager<NotificationManager>();
            _notificationManager.NotificationReceived += OnNotificationReceived;
			_notificationManager.AppStartFromPushNotification += OnAppStartFromPushNotification;
            _notificationManager.Initialize(_facebookApi, _gameInfo.Config.LocalNotifications);

            _assetCacheManager = serviceRoot.CreateServiceManager<AssetCacheManager>();
            _assetCacheManager.Initialize(_serverApi);

            _serverSyncHelper = gameObject.AddComponent<ServerUpdater>();
            _serverSyncHelper.Initialize(_serverApi, _gameInfo);
        }

        private void ReleaseServices()
        {
            _lobbyResources = null;

            _assetCacheManager = null;

            _unityAnalytics = null;

            _kochavaManager = null;

            _tapjoyManager = null;

            _notificationManager = null;

            _purchaseManager = null;

            _facebookApi = null;

            _serverApi = null;
        }

        private void OnPurchaseInitiated(object sender, DataEventArgs<string> e)
        {
            TrackEvent(GameEventId.StorePurchaseInitiated, e);
        }

        private void OnPurchaseSuccess(object sender, PurchaseEventArgs e)
        {
            if (e.IsSuccess)
            {
                Product productInfo = e.ProductInfo;
                string productId = productInfo.definition.storeSpecificId;
                long amount = e.TotalCredits;
                bool isPostPurchase = e.StoreItem.IsPostPurchase && !e.IsRestored;

                _gameInfo.Player.Purchase(productId, amount, productInfo.metadata.localizedPrice, productInfo.metadata.isoCurrencyCode, productInfo.transactionID,
                    e.StoreName, e.IsSandbox, isPostPurchase);

                if (!_gameInfo.Settings.IsDebugMode && !e.IsSandbox)
                {
                    TrackEvent(GameEventId.StorePurchaseComplete, e);
                    TrackEvent(GameEventId.StorePurchaseVerified, e);
                }

                if (e.IsRestored)
                {
                    AppTools.MessageBox(string.Format(GameConstants.MsgStorePurchaseRestored, amount));
                }
                else if (e.StoreItem.PostPurchaseInfo != null)
                {
                    AppTools.StateManager.PushState<PostPurchaseState>(new PostPurchaseStateArgs(e.StoreItem.PostPurchaseInfo, e.StoreItem));
                }
            }
        }

        private void OnPurchaseFailed(object sender, PurchaseEventArgs e)
        {
            if (!_gameInfo.Settings.IsDebugMode && !e.IsSandbox)
            {
                if (e.FailReason == PurchaseFailureReason.UserCancelled)
                {
                    TrackEvent(GameEventId.StorePurchaseCancelled, e);
                }
                else
                {
                    TrackEvent(GameEventId.StorePurchaseFailed, e);
                }
            }
        }

        private void OnPurchaseValidationFailed(object sender, PurchaseEventArgs e)
        {
            if (!_gameInfo.Settings.IsDebugMode && !e.IsSandbox)
            {
                TrackEvent(GameEventId.StorePurchaseComplete, e);
                TrackEvent(GameEventId.StorePurchaseValidationFailed, e);
            }
            AppTools.MessageBox(GameConstants.MsgStoreInvalidReceipt);
        }

        private void OnTapjoyDeepLinkRequested(object sender, TapjoyDeepLinkEventArgs e)
        {
            ProcessDeeplink(e.DeepLink, null);
        }

        private void OnTapjoyPurchaseRequested(object sender, TapjoyPurchaseEventArgs e)
        {
            Purchase(e.ProductId, false);
        }

        private void OnTapjoyRewardRequested(object sender, TapjoyRewardEventArgs e)
        {
            _gameInfo.Player.AddBalance(e.Quantity, PlayerOperationId.PromotionalRewards, e.ItemId);
        }

        private void OnTapjoyContentDismissed(object sender, EventArgs e)
        {
            if (_syncBalance != null)
            {
                StopCoroutine(_syncBalance);
            }
            _syncBalance = SyncBalance();
            StartCoroutine(_syncBalance);
        }

        private void OnNotificationReceived(object sender, DataEventArgs<string> e)
        {
            ProcessDeeplink(e.Value, null);
        }

        private IEnumerator SyncBalance()
        {
            IPlayerInfo playerInfo = _gameInfo.Player;
            long curPlayerBalance = playerInfo.Balance;
            int attempts = 40;
            do
            {
                yield return new WaitForSeconds(0.5f);
                yield return SyncPlayerState().WaitHandle;
            }
            while (curPlayerBalance == playerInfo.Balance && --attempts > 0);

            _syncBalance = null;
        }

        private void OnAppStartFromPushNotification(object sender, DataEventArgs<string> e)
        {
            _isAppStartFromPushNotification = true;
            if(_tapjoyManager.IsConnected)
            {
                TrackEvent(GameEventId.FromPushNotification, e);
                _isAppStartFromPushNotification = false;
            }
        }

        private void OnTapjoyConnectSuccess(object sender, EventArgs e)
        {
            if (_isAppStartFromPushNotification)
            {
                TrackEvent(GameEventId.FromPushNotification, e);
                _isAppStartFromPushNotification = false;
            }
        }

        public const string LobbyResourcesPrefabName = "LobbyResources";
        public const string MiniGameSharedResourcesPrefabName = "MiniGameSharedResources";

        private GameObject _miniGameSharedGo;
        private bool _gameInitialized;
        private IPopupController _popup;
        private string[] _localGames = new string[] { "ritzy_ruby", "wild_stars_and_7s", "gold_and_black_10x" };

        public GameObject MiniGameSharedResources { get { return _miniGameSharedGo; } }
        public bool IsNetworkReachable { get { return Application.internetReachability != NetworkReachability.NotReachable; } }
        public bool IsServerOnline { get { return _serverApi.IsServerOnline; } }
        public bool IsLoggedIn { get { return _gameInfo.Player.Id > 0; } }
        public bool IsInitialized { get { return _gameInitialized && _gameInfo.Player.Id > 0 && LobbyState.IsActivated; } }

        public IAsyncWaitHandle SyncPlayerState()
        {
            if(_serverSyncHelper != null)
            {
                return _serverSyncHelper.SyncPlayerState();
            }
            return UnityAsyncOperation.Dummy;
        }

        public IAsyncOperation FacebookLogin()
        {
            return new FacebookLoginExOperation(this, this);
        }

        public bool OpenMiniGame(string miniGameId, IAppStateSwitcher stateManager)
        {
            IMiniGameSummary info = _gameInfo.MiniGames.Get(miniGameId);
            if (info != null)
            {
                if (MiniGameState.ActiveMiniGameId != miniGameId)
                {
                    bool isOpened = false;
                    bool isOfflineGame = false;
                    int playerLevel = _gameInfo.Player.Level;
                    int playerLevelReq = info.PlayerLevel;
                    if (playerLevel < playerLevelReq && !_gameInfo.MiniGames.MiniGamesUnlocked)
                    {
                        AppTools.MessageBox(string.Format(GameConstants.MsgMiniGameNotEligible, info.DisplayName, playerLevel, playerLevelReq));
                    }
                    else if (info.SlotEngineVersionId > 6) //check for locked version
                    {
                        ForceUpdateStateArgs args = new ForceUpdateStateArgs()
                        {
                            Text = string.Format(GameConstants.MsgMiniGameNeedsAppUpdate, info.DisplayName, Application.productName),
                            ShowCloseButton = true
                        };
                        AppTools.StateManager.PushState<ForceUpdateState>(args);
                    }
                    else if (_serverApi.IsOfflineMode)
                    {
                        isOpened = _gameTools.IsOfflineGame(miniGameId);
                        isOfflineGame = isOpened;
                    }
                    else if (!_gameTools.IsNetworkReachable)
                    {
                        if (_gameTools.IsOfflineGame(miniGameId))
                        {
                            isOpened = true;
                            isOfflineGame = true;
                        }
                        else
                        {
                            AppTools.MessageBox(string.Format(GameConstants.MsgMiniGameNeedsInternet, info.DisplayName));
                        }
                    }
                    else
                    {
                        isOpened = true;
                    }

                    if (isOpened)
                    {
                        TrackEvent(GameEventId.MiniGameEnterInitiated, new MiniGameEnterEventArgs(info.Name, 0));
                        if (isOfflineGame)
                        {
							ISlotConfig slotConfig = GameSlotsRoot.CreateConfig (_gameInfo.Config);
							ResourceRequest gameResourcesOperation = Resources.LoadAsync ("MiniGameResources/" + info.Name);
							ResourceRequest gameConfigOperation = Resources.LoadAsync ("MiniGameConfigs/" + info.Name);
							ITournament tournament = GameCommonRoot.CreateTournament (info.Id, info.Name, _gameInfo.Player.Id);
							MiniGameStateArgs goArgs = new MiniGameStateArgs (slotConfig, info, tournament, gameResourcesOperation, gameConfigOperation);
                            if(stateManager != null)
                            {
                                stateManager.SetState<MiniGameState>(goArgs);
                            }
                            else
                            {
                                AppTools.StateManager.SetState<MiniGameState>(goArgs);
                            }
                        }
                        else
                        {
                            ISlotConfig config = GameSlotsRoot.CreateConfig(_gameInfo.Config);
                            ITournament tournament = GameCommonRoot.CreateTournament(info.Id, info.Name, _gameInfo.Player.Id);
                            MiniGameLoadOperation gameLoadOperation = new MiniGameLoadOperation(this, _assetCacheManager.LoadMiniGame(info.Name), _serverApi.GetTournamentInfo(info.Id), _tapjoyManager.LoadAdForMiniGame(info.Name));
                            if (_assetCacheManager.IsMiniGameCached(info.Name))
                            {
                                MiniGameStateArgs goArgs = new MiniGameStateArgs(config, info, tournament, gameLoadOperation);
                                if (stateManager != null)
                                {
                                    stateManager.SetState<MiniGameState>(goArgs);
                                }
                                else
                                {
                                    AppTools.StateManager.SetState<MiniGameState>(goArgs);
                                }
                            }
                            else
                            {
                                MiniGameLoadStateArgs goArgs = new MiniGameLoadStateArgs(config, info, tournament, gameLoadOperation);
                                if (stateManager != null)
                                {
                                    stateManager.SetState<MiniGameLoadState>(goArgs);
                                }
                                else
                                {
                                    AppTools.StateManager.SetState<MiniGameLoadState>(goArgs);
                                }
                            }
                        }
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            else
            {
                AppTools.MessageBox(string.Format(GameConstants.MsgMiniGameNotAvailable, miniGameId));
            }
            return false;
        }

        public void OpenDebugPanel()
        {
            AppTools.StateManager.PushState<DebugPanelState>();
        }

        public AssetQualityId AssetQuality { get; private set; }

        public void StartGame(IAppStateSwitcher stateManager)
        {
            if(_gameInitialized)
            {
                throw new InvalidOperationException();
            }
            _gameInitialized = true;

            if (_deepLinkData.ActionId != DeepLinkActionId.None)
            {
				if (_deepLinkData.ActionId == DeepLinkActionId.MoveTo) 
				{
					if (!ProcessDeeplink (stateManager)) 
					{
						StartGameInternal (stateManager);
					}
				}
				else 
				{
					StartGameInternal (stateManager);
				}
            }
            else
            {
                StartGameInternal(stateManager);
            }
        }

        public void Purchase(string productId, bool silent)
        {
            try
            {
                if(string.IsNullOrEmpty(productId))
                {
                    throw new ArgumentException("Invalid product name", "productId");
                }
                if(!_serverApi.IsServerOnline)
                {
                    string error = string.Format(GameConstants.MsgStoreOfflineMode, productId);
                    AppTools.Console.LogError(this, error);
                    if(!silent)
                    {
                        AppTools.MessageBox(error);
                    }
                }
                else if(_purchaseManager.IsBusy)
                {
                    string error = string.Format(GameConstants.MsgStoreIsBusy, productId);
                    AppTools.Console.LogError(this, error);
                    if (!silent)
                    {
                        AppTools.MessageBox(error);
                    }
                }
                else if(_purchaseManager.IsInitializationFailed)
                {
                    string error = string.Format(GameConstants.MsgStoreNotInitialized, productId);
                    AppTools.Console.LogError(this, error);
                    if (!silent)
                    {
                        AppTools.MessageBox(error);
                    }
                }
                else
                {
                    _purchaseManager.Purchase(productId);
                }
            }
            catch(Exception e)
            {
                ProcessException(e);
                if (!silent)
                {
                    AppTools.MessageBox(GameConstants.MsgStorePurchaseFailed);
                }
            }
        }

        public void ProcessException(Exception e, string comment = null)
        {
            Debug.LogException(e);
        }

        public bool IsOfflineGame(string miniGameName)
        {
            return Array.IndexOf<string>(_localGames, miniGameName) >= 0;
        }

        public void InitPlayer(string jsonData)
        {
            if (!string.IsNullOrEmpty(jsonData))
            {
                if(_serverSyncHelper != null)
                {
                    _serverSyncHelper.Reset();
                }

                _gameInfo.Initialize(jsonData);

                SetUserIdentity(_gameInfo.Player.Id.ToString());
            }
        }

        public void InitLobbyResources(GameObject resources)
        {
            GameObject go = Instantiate(resources);
            go.name = LobbyResourcesPrefabName;
            go.SetActive(false); //Disalbed to prevent MonoBehaviours Awake() before Post_Load()
            DontDestroyOnLoad(go);

            _lobbyResources = GameViewsRoot.CreateLobbyResources(go);
        }

        public void InitMiniGameSharedResources(GameObject resources)
        {
            _miniGameSharedGo = Instantiate(resources);
            _miniGameSharedGo.name = MiniGameSharedResourcesPrefabName;
            _miniGameSharedGo.SetActive(false); //Disalbed to prevent MonoBehaviours Awake() before Post_Load()
            DontDestroyOnLoad(_miniGameSharedGo);
        }

        public void InitLobbyResources()
        {
            _lobbyResources = GameViewsRoot.CreateLobbyResources();
        
        }

        private void InitTools()
        {
            if (Application.isMobilePlatform)
            {
                if (Screen.width > 2000 || Screen.height > 1500)
                {
                    AssetQuality = AssetQualityId.Extra;
                }
                else
                {
                    AssetQuality = AssetQualityId.High;
                }
            }
            else
            {
                AssetQuality = AssetQualityId.Medium;
            }

            AppTools.Console.Log(this, "Asset quality set to <color=yellow>{0}</color>", AssetQuality);
        }

        private void StartGameInternal(IAppStateSwitcher stateManager)
        {
            if (_serverApi.IsOfflineMode || _gameTools.IsLoggedIn)
            {
                if(stateManager != null)
                {
                    stateManager.SetState<LobbyState>(new LobbyStateArgs(false));
                }
                else
                {
                    AppTools.StateManager.SetState<LobbyState>(new LobbyStateArgs(false));
                }
            }
            else
            {
                if (stateManager != null)
                {
                    stateManager.SetState<LoginState>();
                }
                else
                {
                    AppTools.StateManager.SetState<LoginState>();
                }
            }
        }

        private IUpperHud _upperHud;

        public IUpperHud UpperHud
        {
            get { return _upperHud; }
            set
            {
                if (_upperHudNeedUpdate && _upperHud == null && value != null)
                {
                    _upperHud = value;
                    _upperHudNeedUpdate = false;
                    _upperHud.SetBalance(_gameInfo.Player.Balance, GameConstants.DefaultBalanceAnimationTime, -1);
                }
                else
                {
                    _upperHud = value;
                }
            }
        }

        public void PlaySound(AudioClip sound)
        {
            if (sound != null)
            {
                IUnityAudioManager audio = AppTools.AudioManager;
                if (audio != null)
                {
                    AudioSource soundSource = audio.SoundSource;
                    if (soundSource != null && soundSource.isActiveAndEnabled)
                    {
                        soundSource.PlayOneShot(sound);
                    }
                }
            }
        }

        public void PlayOnOffSound(bool on)
        {
            if (on)
            {
                PlaySound(_audio.ButtonOnSound);
            }
            else
            {
                PlaySound(_audio.ButtonOffSound);
            }
        }

        public void PlayButtonClickSound()
        {
            PlaySound(_audio.ButtonClickSound);
        }

        public void ShowWaitPopup()
        {
            if (_popup == null)
            {
                _popup = AppTools.WaitBox(string.Empty);
            }
        }

        public void CloseWaitPopup()
        {
            if (_popup != null)
            {
                _popup.Close();
                _popup = null;
            }
        }

        private NumberFormatInfo _numberFormat;

        public string GetNumberString(int n)
        {
            return n.ToString("n0", _numberFormat);
        }

        public string GetNumberString(long n)
        {
            return n.ToString("n0", _numberFormat);
        }

        private void InitUi()
        {
            _numberFormat = (NumberFormatInfo.InvariantInfo.Clone() as NumberFormatInfo);
            _numberFormat.NumberGroupSeparator = ",";
        }

        public static IGameTools Tools { get { return _gameTools; } }
        public static IGameInfo Info { get { return _gameInfo; } }
        public static string DeviceId { get { if (_deviceId == null) { _deviceId = GetDeviceId(); } return _deviceId; } }
        public static string VendorId { get { if (_vendorId == null) { _vendorId = GetVendorId(); } return _vendorId; } }
        public static string AdvertisingId { get { if (_advertisingId == null) { _advertisingTrackingEnabled = TryGetAdvertisingId(out _advertisingId); } return _advertisingId; } }
        public static bool AdvertisingTrackingEnabled { get { if (_advertisingId == null) { _advertisingTrackingEnabled = TryGetAdvertisingId(out _advertisingId); } return _advertisingTrackingEnabled; } }
        public static string StoreId { get { return BelriTra.PurchaseManager.GetStoreName(); } }

        private static IGameTools _gameTools;
        private static IGameInfo _gameInfo;
        private static string _deviceId;
        private static string _vendorId;
        private static string _advertisingId;
        private static bool _advertisingTrackingEnabled;

        [SerializeField]
        private GameObject _fpsCounter;
        [SerializeField]
        private AudioResources _audio;

        public override string AppName
        {
            get { return "BelriTra"; }
        }

        protected override void InitializeAppServices(GameObject serviceRoot)
        {
            base.InitializeAppServices(serviceRoot);

            _gameInfo = GameCommonRoot.CreateGameInfo(AppTools.UserSettings, false);
            _gameInfo.Player.Changed += OnPlayerStateChanged;
            _gameInfo.Player.LevelChanged += OnPlayerLevelChanged;
            _gameInfo.Player.PiggyBankFull += OnPlayerPiggyFull;
            _gameInfo.Player.SpinsCountChanged += OnPlayerSpinsCountChanged;
            _gameInfo.DailyBonus.Collected += OnBonusCollected;
            _gameInfo.HourlyBonus.Collected += OnBonusCollected;

            _gameTools = this;

            AppTools.Console.Log(this, "ClientVersion: {0}, ResourceVersion: {1}, ApiVersion: {2}, SlotVersion: {3}", 11, 2, 3, 6);

            Caching.maximumAvailableDiskSpace = 100 * 1024 * 1024l; //100 MB
            Caching.expirationDelay = 2 * 604800; // 2 weeks

            InitUi();
            InitTools();
            InitServices(serviceRoot);
            InitPopups(typeof(MessageBoxState), typeof(MessageBoxState), typeof(WaitBoxState));
        }

        private float _gcTimeout = 0;
        private float _logErrorTimeout = 1;
        private const int _maxOpsListSize = 1024;

        private bool _isStartApp = true;


        protected override void Awake()
        {
            base.Awake();

            Application.logMessageReceived += OnLogMessageReceived;
            Application.targetFrameRate = 40;
        }

        protected override void Start()
        {
            base.Start();
            TrackEvent(GameEventId.AppStart, new AppStartEventArgs(DeviceId, AdvertisingId, AdvertisingTrackingEnabled));

            if (_gameInfo.Settings.IsDebugMode)
            {
                if (_fpsCounter != null)
                {
                    _fpsCounter.SetActive(true);
                }
                AppTools.StateManager.PushState<DebugSettingsState>();
            }
            else
            {
                AppTools.StateManager.PushState<LoadingState>();
            }
        }

        private void Update()
        {
            _gcTimeout += Time.deltaTime;
            _logErrorTimeout += Time.deltaTime;

            if(_gcTimeout > 1)
            {
                _gcTimeout = 0f;
                GC.Collect();
            }

            if(!string.IsNullOrEmpty(_errorType))
            {
                _logErrorTimeout = 0f;
                _serverApi.LogError(_errorType, _errorMessage, _errorStackTrace, string.Empty);
                _errorType = null;
                _errorMessage = null;
                _errorStackTrace = null;
            }
        }

        protected override void OnDestroy()
        {
            Application.logMessageReceived -= OnLogMessageReceived;
            ReleaseServices();
            // A duplicate root, whose Awake threw, leaves the live root's game.
            if (_gameTools == (IGameTools)this)
            {
                _gameInfo = null;
                _gameTools = null;
            }
            base.OnDestroy();
        }

        private void OnApplicationFocus(bool focusStatus)
        {
            if(Application.isMobilePlatform)
                AudioListener.pause = !focusStatus;
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if(!pauseStatus)
            {
                if(!_isStartApp)
                {
                    if(Tools != null)
                    {
                        Tools.ServerApi.InitSession();
                    }

                    if (_purchaseManager != null && !_purchaseManager.IsBusy)
                    {
                        TrackEvent(GameEventId.AppResume, EventArgs.Empty);
                    }
                }
                else
                {
                    _isStartApp = false;
                }
            }
        }

        bool _upperHudNeedUpdate;

        private void OnPlayerPiggyFull(object sender, EventArgs args)
        {
            if (_upperHud != null)
            {
                _upperHud.PiggyFull();
            }
        }

        private void OnPlayerLevelChanged(object sender, EventArgs e)
        {
            if (_assetCacheManager != null)
            {
                _assetCacheManager.UpdateAssets(_gameInfo.Player.Level);
            }
        }

        private void OnPlayerStateChanged(object sender, PlayerEventArgs args)
        {
            try
            {
                if (_upperHud != null && !args.IsSilentMode)
                {
                    switch (args.OperationId)
                    {
                        case PlayerOperationId.PromotionalRewards:
                        case PlayerOperationId.DailyBonus:
                        case PlayerOperationId.HourlyBonus:
                            _upperHud.SetBalance(args.PlayerState.Balance, GameConstants.DefaultBalanceAnimationTime, 2);
                            break;
                        case PlayerOperationId.GameSpin:
                        case PlayerOperationId.Denom:
                            _upperHud.SetBalance(args.PlayerState.Balance, GameConstants.DefaultBalanceAnimationTime, -1);
                            break;
                        case PlayerOperationId.Payout:
                            _upperHud.SetBalance(args.PlayerState.Balance, GameConstants.DefaultBalanceAnimationTime, 1);
                            break;
                        case PlayerOperationId.Purchase:
                            _upperHud.SetBalance(args.PlayerState.Balance, GameConstants.DefaultBalanceAnimationTime, 1, true);
                            break;
                        case PlayerOperationId.Reset:
                            _upperHud.SetBalance(args.PlayerState.Balance, 0f, -1);
                            break;
                    }
                    _upperHud.PiggyBalance = args.PlayerState.PiggyBalance;
                    _upperHudNeedUpdate = false;
                }
                else
                {
                    _upperHudNeedUpdate = true;
                }
                string balanceChange = args.BalanceChange > 0 ? "+" + args.BalanceChange : args.BalanceChange.ToString();
                AppTools.Console.Log(this, string.Format("Player state changed (<color=white>{0}</color>): {1} credits, {2}", args.OperationId, balanceChange, args.Comment));
            }
            catch(Exception e)
            {
                ProcessException(e, string.Empty);
            }
        }

        /// <summary>
        /// A collected daily or hourly bonus is credited to the player.
        /// </summary>
        private void OnBonusCollected(object sender, BonusCreditsEventArgs e)
        {
            _gameInfo.Player.AddBalance(e.BonusCredits, e.BonusType == BonusCreditsTypeId.Daily ? PlayerOperationId.DailyBonus : PlayerOperationId.HourlyBonus);
            _serverApi.CollectBonusCredits(e.BonusType);
        }

        private void OnPlayerSpinsCountChanged(object sender, EventArgs e)
        {
            IReadOnlyPlayerInfo playerInfo = sender as IReadOnlyPlayerInfo;
            if(playerInfo != null)
            {
                if (playerInfo.SpinsCount == 1)
                {
                    TrackEvent(GameEventId.Spin_1, EventArgs.Empty);
                }
                else if (playerInfo.SpinsCount == 10)
                {
                    TrackEvent(GameEventId.Spin_10, EventArgs.Empty);
                }
                else if (playerInfo.SpinsCount == 50)
                {
                    TrackEvent(GameEventId.Spin_50, EventArgs.Empty);
                }
                else if (playerInfo.SpinsCount == 100)
                {
                    TrackEvent(GameEventId.Spin_100, EventArgs.Empty);
                }
                else if (playerInfo.SpinsCount == 200)
                {
                    TrackEvent(GameEventId.Spin_200, EventArgs.Empty);
                }
            }
        }

        string _errorType;
        string _errorMessage;
        string _errorStackTrace;

        void OnLogMessageReceived(string condition, string stackTrace, LogType type)
        {
            if ((type == LogType.Error) || (type == LogType.Exception) || (type == LogType.Assert))
            {
                _errorType = type.ToString();
                _errorMessage = condition;
                _errorStackTrace = stackTrace;
            }
            if ((type == LogType.Error) || (type == LogType.Assert))
            {
                TrackEvent(GameEventId.Error, new ErrorReportEventArgs(type.ToString(), condition, stackTrace));
            }
        }

        private const string _deviceIdKeyName = "App.DeviceId";

        private static string GetDeviceId()
        {
            string deviceId = GetKeychainValue(_deviceIdKeyName);
            if(string.IsNullOrEmpty(deviceId))
            {
                if (PlayerPrefs.HasKey(_deviceIdKeyName))
                {
                    deviceId = PlayerPrefs.GetString(_deviceIdKeyName);
                    if(string.IsNullOrEmpty(deviceId))
                    {
                        deviceId = GenerateDeviceId();
                    }
                    else
                    {
                        SetKeychainValue(_deviceIdKeyName, deviceId);
                    }
                }
                else
                {
                    deviceId = GenerateDeviceId();
                }
            }
            return deviceId;
        }

        private static string GenerateDeviceId()
        {
            string deviceId = GetVendorId();
            if (string.IsNullOrEmpty(deviceId))
            {
                TryGetAdvertisingId(out deviceId);
            }
            if (string.IsNullOrEmpty(deviceId))
            {
                deviceId = Guid.NewGuid().ToString().Replace("-", string.Empty);
            }
            PlayerPrefs.SetString(_deviceIdKeyName, deviceId);
            PlayerPrefs.Save();
            SetKeychainValue(_deviceIdKeyName, deviceId);

            return deviceId;
        }

        private static string GetKeychainValue(string key)
        {
            try
            {
				#if UNITY_IOS
				string pref = Prime31.Keychain.getValueForAccount (key);
				if (pref != null) {
					int commaIndex = pref.IndexOf(',');
					if (commaIndex > 0) {
						return pref.Substring(0, commaIndex);
					}
				}
				#endif
            }
            catch(Exception e)
            {
                if(Tools != null)
                {
                    Tools.ProcessException(e);
                }
            }
            return null;
        }

        private static void SetKeychainValue(string key, string value)
        {
            try
            {
				#if UNITY_IOS
                Prime31.Keychain.setValueForAccount(key, value + "," + DateTime.UtcNow.ToFileTime().ToString());
				#endif
            }
            catch(Exception e)
            {
                if(Tools != null)
                {
                    Tools.ProcessException(e);
                }
            }
        }

        private static string GetVendorId()
        {
            try
            {
				#if UNITY_ANDROID
                string vendorId;
                AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaObject resolver = activity.Call<AndroidJavaObject>("getContentResolver");
                AndroidJavaClass settingsSecure = new AndroidJavaClass("android.provider.Settings$Secure");
				vendorId = settingsSecure.CallStatic<string>("getString", resolver, "android_id");
                return vendorId;
				#elif UNITY_IPHONE
				return UnityEngine.iOS.Device.vendorIdentifier;
				#endif
            }
            catch(Exception e)
            {
                if(Tools != null)
                {
                    Tools.ProcessException(e);
                }
            }
            return string.Empty;
        }

        private static bool TryGetAdvertisingId(out string advertisingId)
        {
            try
            {
				#if UNITY_ANDROID
                AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaClass client = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
                AndroidJavaObject advertisingIdInfo = client.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", activity);
                advertisingId = advertisingIdInfo.Call<string>("getId").ToString();
                bool isTrackingEnabled = !advertisingIdInfo.Call<bool>("isLimitAdTrackingEnabled");
                return isTrackingEnabled;
				#elif UNITY_IPHONE
				if (!UnityEngine.iOS.Device.advertisingTrackingEnabled) {
					const string clearValues = "00000000-0000-0000-0000-000000000000";
					advertisingId = clearValues;
				} else {
					advertisingId = UnityEngine.iOS.Device.advertisingIdentifier;
				}
				return UnityEngine.iOS.Device.advertisingTrackingEnabled;
				#endif
            }
            catch(Exception e)
            {
                if(Tools != null)
                {
                    Tools.ProcessException(e);
                }
            }
            advertisingId = string.Empty;
            return false;
        }

    }

}
