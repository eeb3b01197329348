/*
 * Bridges game events to the Tapjoy SDK. TrackEvent sends each GameEventId to event tracking,
 * purchase tracking or an ad request, or to several of these. ShowAdvertising keeps only the
 * highest-priority pending ad event in _placementToShow. Update then requests that placement,
 * shows it once content is ready and no purchase is busy, and drops it after 20 seconds. SDK
 * callbacks subscribed in OnEnable clear the pending state and re-raise purchase, reward, deep
 * link, dismissal and connect notifications as this class's events. Store-close, return-to-lobby
 * and mini-game placements are loaded separately and shown directly from their own events.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using TapjoyUnity;

namespace BelriTra
{
	/// <summary>
	/// Менеджер Тапджоя: отслеживает игровые события и показывает рекламные TJPlacement.
	/// </summary>
	public class TapjoyManager : GenericAnalyticsManager, ITapjoyManager
	{
		/// <summary>
		/// Android Java class that GetUtmValue calls through its static GetUtmParams method to read
		/// referral parameters.
		/// </summary>
		private static string fullClassName       = "com.vegasdollarsslots.raltero.localnotificationreward.UnityNotificationManager";
		private static string mainActivityClassName = "com.vegasdollarsslots.raltero.localnotificationreward.LocalNotifyActivity";

		#region Private Members

		/// <summary>
		/// The _event category game
		/// </summary>
		private const string _eventCategoryGame      = "Game";

		/// <summary>
		/// The _event category first time
		/// </summary>
		private const string _eventCategoryFirstTime = "First time";

		/// <summary>
		/// The _event category errors
		/// </summary>
		private const string _eventCategoryErrors    = "Errors";

		/// <summary>
		/// The _tapjoy rest API key
		/// </summary>
		private const string _tapjoyRestApiKey       = "YOUR_TAPJOY_REST_API_KEY";

		/// <summary>
		/// The _server API
		/// </summary>
		private IServerApi _serverApi;

		/// <summary>
		/// The _return to lobby
		/// </summary>
		private TJPlacement _returnToLobby;

		/// <summary>
		/// The _close store
		/// </summary>
		private TJPlacement _closeStore;

		/// <summary>
		/// Set by LoadAdForMiniGame for one game and cleared on MiniGameEnter once shown, so each
		/// load is shown at most once.
		/// </summary>
		private TJPlacement _miniGameLaunch;
		/// <summary>
		/// Highest-priority event waiting for an ad; GameEventId.Default means nothing is pending.
		/// </summary>
		private GameEventId _placementToShow;
		/// <summary>
		/// Event whose placement is held in _placement and already requested; Default while no
		/// request is in flight.
		/// </summary>
		private GameEventId _activePlacement;
		private bool _gameSoundOn;
		private bool _gameMusicOn;
		/// <summary>
		/// When true, FireEvent reports every event a second time under the first-time category,
		/// and several other events switch to that category.
		/// </summary>
		private bool _isFirstLaunch;
		/// <summary>
		/// While this manager reports IsBusy, Update holds back ready content; a null manager never
		/// holds it back.
		/// </summary>
		private IPurchaseManager _purchaseManager;
		/// <summary>
		/// Seconds since the current placement request, counted only while connected; Update gives
		/// up at 20.
		/// </summary>
		private float _timeLoadAd;

		/// <summary>
		/// The Tapjoy TJPlacement instance used for the content placement
		/// </summary>
		private TJPlacement _placement;

		/// <summary>
		/// Словарь, устанавливающий соответствие для всех GameEventId, котоыре должны показать рекламу и ее карты имен
		/// </summary>
		private readonly Dictionary<GameEventId, string> _placementNames = new Dictionary<GameEventId, string>
		{
			{GameEventId.PlayerLevelUp, "LevelUp"},
			{GameEventId.PlayerLowBalance, "LowBalance"},
			{GameEventId.StorePurchaseCancelled, "PurchaseCancelled"},
			{GameEventId.StorePurchaseVerified, "PurchaseVerified"},
			{GameEventId.FromPushNotification, "FromPushNotification"},
			{GameEventId.MiniGameUnlock, "MiniGameUnlocked"},
			{GameEventId.StoreClose, "StoreClose"},
			{GameEventId.PlayerBigWin, "BigWin"},
			{GameEventId.AppResume, "AppResume"},
			{GameEventId.MiniGameEnter, "MiniGameEnter"},
			{GameEventId.ReturnToLobby, "ReturnToLobby"},
			{GameEventId.HourlyBonusCollected, "HourlyBonusCollect"},
			{GameEventId.LobbyEnter, "LobbyEnter"},
		};

		/// <summary>
		/// Словарь, устанавливающий соответствие для всех GameEventId с их приоритетом
		/// </summary>
		private readonly Dictionary<GameEventId, int> _placementPriority = new Dictionary<GameEventId, int>
		{
			{GameEventId.PlayerBigWin, 100},
			{GameEventId.MiniGameUnlock, 50},
			{GameEventId.PlayerLevelUp, 20},
			{GameEventId.PlayerLowBalance, 15},
			{GameEventId.PlayerOutOfTokens, 10},
			{GameEventId.HourlyBonusCollected, 9},
			{GameEventId.StoreOpen, 5},
			{GameEventId.StoreClose, 4},
			{GameEventId.FromPushNotification, 10},
			{GameEventId.AppResume, 1},
		};

		#endregion

		#region ITapjoyManager implementation

		/// <summary>
		/// Occurs when [content dismissed].
		/// </summary>
		public event EventHandler ContentDismissed;

		/// <summary>
		/// Occurs when [deep link requested].
		/// </summary>
		public event EventHandler<TapjoyDeepLinkEventArgs> DeepLinkRequested;

		/// <summary>
		/// Occurs when [purchase requested].
		/// </summary>
		public event EventHandler<TapjoyPurchaseEventArgs> PurchaseRequested;

		/// <summary>
		/// Occurs when [reward requested].
		/// </summary>
		public event EventHandler<TapjoyRewardEventArgs> RewardRequested;

		/// <summary>
		/// Occurs when [connected].
		/// </summary>
		public event EventHandler Connected;

		/// <summary>
		/// Gets a value indicating whether this instance is connected.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is connected; otherwise, <c>false</c>.
		/// </value>
		public bool IsConnected
		{
			// Reads the SDK's connection state on every access rather than caching it.
			get { return Tapjoy.IsConnected; }
		}

		/// <summary>
		/// Initializes the specified sapi.
		/// </summary>
		/// <param name="sapi">The sapi.</param>
		/// <param name="isFirstLaunch">if set to <c>true</c> [is first launch].</param>
		/// <param name="purchaseManager"></param>
		public void Initialize(IServerApi sapi, bool isFirstLaunch, IPurchaseManager purchaseManager)
		{
			// Must run before a first-launch AppStart is tracked, because that path sends referral
			// data through _serverApi.
			_serverApi = sapi;
			_isFirstLaunch = isFirstLaunch;
			_purchaseManager = purchaseManager;
		}

		/// <summary>
		/// Устанавливает для Тапджоя значение когорты пользователя.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="value">The value.</param>
		public void SetUserCohort(int index, string value)
		{
			// Passed straight to the SDK with no range check on the index.
			Tapjoy.SetUserCohortVariable(index, value);
		}

		/// <summary>
		/// Create Tapjoy TJPlacement instance for mini game launch and request content
		/// </summary>
		/// <param name="gameName">The name of the minigame.</param>
		public IAsyncOperation LoadAdForMiniGame(string gameName)
		{
			// When not connected, the shared UnityAsyncOperation.Dummy is returned instead of a
			// load operation, so callers get an IAsyncOperation either way.
			if (Tapjoy.IsConnected)
			{
				// The game name itself is the placement name, with no _placementNames lookup; each
				// call replaces the previous mini-game placement.
				_miniGameLaunch = TJPlacement.CreatePlacement(gameName);
				return new TapjoyLoadAdAsyncOperation(this, _miniGameLaunch);
			}

			return UnityAsyncOperation.Dummy;
		}

		/// <summary>
		/// Create Tapjoy TJPlacement instance for content placement before returning to lobby and request content
		/// </summary>
		public IAsyncOperation LoadAdForReturnToLobby()
		{
			if (Tapjoy.IsConnected)
			{
				// Resolves to "ReturnToLobby" through _placementNames; stored so the ReturnToLobby
				// event can show it.
				_returnToLobby = TJPlacement.CreatePlacement(GetPlacementName(GameEventId.ReturnToLobby));
				return new TapjoyLoadAdAsyncOperation(this, _returnToLobby);
			}

			return UnityAsyncOperation.Dummy;
		}

		/// <summary>
		/// Request content for the placement shown after store close.
		/// </summary>
		public  IAsyncOperation LoadAdForStore()
		{
			if (Tapjoy.IsConnected)
			{
				// Reuses the placement created in Tapjoy_OnConnectSuccess instead of creating a
				// new one.
				return new TapjoyLoadAdAsyncOperation(this, _closeStore);
			}

			return UnityAsyncOperation.Dummy;
		}

		/// <summary>
		/// Определяет, доступна ли реклама Тапджоя.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is tapjoy available; otherwise, <c>false</c>.
		/// </value>
		public bool IsTapjoyAvailable { get; set; }

		#endregion

		/// <summary>
		/// Устанавливает идентификацию пользователя для запуска.
		/// </summary>
		/// <param name="userId">The user identifier.</param>
		public override void SetUserIdentity(string userId)
		{
			// Null or empty ids are ignored, so any id set earlier stays in effect.
			if (!string.IsNullOrEmpty(userId))
			{
				Tapjoy.SetUserID(userId);
			}
		}

		/// <summary>
		/// Выполняет заданное событие
		/// </summary>
		/// <param name="eventId">The event identifier.</param>
		/// <param name="args">The arguments.</param>
		public override void TrackEvent(GameEventId eventId, EventArgs args)
		{
			// Each case tracks, queues an ad through ShowAdvertising, or both; events not listed
			// reach the default and are fired with no value.
			switch (eventId)
			{
				case GameEventId.DeepLink:
					{
						// The string payload, such as the link URL, is sent as the event's value.
						var urlArgs = args as DataEventArgs<string>;
						Tapjoy.TrackEvent(_eventCategoryGame, GameRoot.GetEventName(eventId), urlArgs.Value);
						break;
					}

				case GameEventId.AutoSpinInitiated:
					{
						// The int payload is optional; without it the event is fired with no
						// value.
						var data = args as DataEventArgs<int>;
						if (data != null)
						{
							FireEvent(GameRoot.GetEventName(eventId), data.Value);
						}
						else
						{
							FireEvent(GameRoot.GetEventName(eventId));
						}
						break;
					}

				case GameEventId.PlayerOutOfTokens:
					Tapjoy.TrackEvent(_eventCategoryGame, GameRoot.GetEventName(eventId));
					break;

				case GameEventId.PlayerLevelUp:
					// Sets the SDK user level, tracks it, then queues an ad at priority 20.
					int level = (args as DataEventArgs<int>).Value;
					Tapjoy.SetUserLevel(level);
					FireEvent(GameRoot.GetEventName(eventId), level);
					ShowAdvertising(eventId);
					break;

				case GameEventId.StoreClose:
					// Store-close and return-to-lobby ads skip the priority queue. They are shown
					// at once if preloaded content is ready and skipped otherwise; tracking
					// happens either way.
					if (_closeStore != null && _closeStore.IsContentReady())
					{
						_closeStore.ShowContent();
					}
					Tapjoy.TrackEvent(_eventCategoryGame, GameRoot.GetEventName(eventId));
					break;

				case GameEventId.ReturnToLobby:
					if (_returnToLobby != null && _returnToLobby.IsContentReady())
					{
						_returnToLobby.ShowContent();
					}
					Tapjoy.TrackEvent(_eventCategoryGame, GameRoot.GetEventName(eventId));
					break;

				case GameEventId.HourlyBonusCollected:
					ShowAdvertising(eventId);
					break;

				case GameEventId.MiniGameEnterInitiated:
					if (args is MiniGameEnterEventArgs)
					{
						var data = args as MiniGameEnterEventArgs;
						Tapjoy.TrackEvent(_eventCategoryGame, GameRoot.GetEventName(eventId), data.MiniGameId);
					}
					break;

				case GameEventId.MiniGameEnter:
					// Clearing the field means the next entry needs a fresh LoadAdForMiniGame
					// before an ad can show again.
					if (_miniGameLaunch != null && _miniGameLaunch.IsContentReady())
					{
						_miniGameLaunch.ShowContent();
						_miniGameLaunch = null;
					}

					if (args is MiniGameEnterEventArgs)
					{
						var data = args as MiniGameEnterEventArgs;
						// Invariant culture keeps the decimal point a dot, e.g. 1.5 gives "1.5" on
						// every device locale.
						var loadTime = data.LoadTime.ToString(NumberFormatInfo.InvariantInfo);
						// First-launch sessions go only under "First time" here, not under both
						// categories as FireEvent does.
						Tapjoy.TrackEvent(_isFirstLaunch ? _eventCategoryFirstTime : _eventCategoryGame,
							GameRoot.GetEventName(eventId), data.MiniGameId, loadTime);
					}
					break;

				case GameEventId.PlayerLogin:
					// Login attempts are tracked only on first launch.
					if (_isFirstLaunch && args is UserLoginEventArgs)
					{
						var data = args as UserLoginEventArgs;
						Tapjoy.TrackEvent(_eventCategoryFirstTime, GameRoot.GetEventName(eventId), data.LoginType.ToString());
					}
					break;

				case GameEventId.PlayerLoginSuccess:
					if (args is UserLoginEventArgs)
					{
						var data = args as UserLoginEventArgs;
						if (_isFirstLaunch)
						{
							Tapjoy.TrackEvent(_eventCategoryFirstTime, GameRoot.GetEventName(eventId), data.LoginType.ToString());
						}

						// The user tag is applied on every successful login, first launch or not.
						if (data.LoginType == UserLoginType.Facebook)
							Tapjoy.AddUserTag("isfacebookuser");
						else
							Tapjoy.AddUserTag("isguest");
					}
					break;

				case GameEventId.StorePurchaseInitiated:
					{
						var productArgs = args as DataEventArgs<string>;
						Tapjoy.TrackEvent(_eventCategoryGame, GameRoot.GetEventName(eventId), productArgs.Value);
						break;
					}
				case GameEventId.StorePurchaseFailed:
					TrackPurchase(eventId, args as PurchaseEventArgs);
					break;

				case GameEventId.StorePurchaseCancelled:
					TrackPurchase(eventId, args as PurchaseEventArgs);
					ShowAdvertising(eventId);
					break;

				case GameEventId.StorePurchaseComplete:
					{
						var data = args as PurchaseEventArgs;
						TrackPurchase(eventId, data);
						// On Android the store receipt is also reported through TrackPurchaseEx.
						if (Application.platform == RuntimePlatform.Android)
							TrackPurchaseEx(eventId, data);
						break;
					}

				case GameEventId.StorePurchaseVerified:
					TrackPurchase(eventId, args as PurchaseEventArgs);
					// The queued ad still waits in Update while the purchase manager is busy.
					ShowAdvertising(eventId);
					break;

				case GameEventId.StorePurchaseValidationFailed:
					TrackPurchase(eventId, args as PurchaseEventArgs);
					break;

				case GameEventId.AppStart:
					// The start event is always fired; referral data is sent only on a first
					// launch on iPhone or Android.
					FireEvent(GameRoot.GetEventName(eventId));
					//Формат для реферальной информации:
					//utm_source=...&utm_medium=...&utm_campaign=...
					if (_isFirstLaunch && args is AppStartEventArgs)
					{
						if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
						{
							var data = args as AppStartEventArgs;
							string utmSource = "utm_source";
							string utmMedium = "utm_medium";
							string utmCampaign = "utm_campaign";
							// Missing parameters become empty, e.g. values "a", "b" and none give
							// "utm_source=a&utm_medium=b&utm_campaign=".
							string utmString = string.Format("{0}={1}&{2}={3}&{4}={5}", utmSource, GetUtmValue(utmSource), utmMedium, GetUtmValue(utmMedium), utmCampaign, GetUtmValue(utmCampaign));
							// Inverted flag: tracking enabled sends 0, disabled sends 1.
							int limitedAdvTracking = data.AdvertisingTrackingEnabled ? 0 : 1;

							if (!string.IsNullOrEmpty(utmString))
							{
								// EscapeDataString also escapes '&' and '=', so the whole query
								// travels as one encoded value, with spaces changed from %20 to
								// '+'.
								_serverApi.SendTapjoyReferrerData(_tapjoyRestApiKey, data.DeviceId, data.AdvertisingId, limitedAdvTracking, Uri.EscapeDataString(utmString).Replace("%20", "+"));
							}
						}
					}
					break;

				case GameEventId.LobbyEnter:
					// The ad is queued before load time is tracked; LobbyEnter has no priority
					// entry, so it only fills an empty slot.
					ShowAdvertising(eventId);
					if (args is DataEventArgs<float>)
					{
						var data = args as DataEventArgs<float>;
						var loadTime = data.Value.ToString(NumberFormatInfo.InvariantInfo);
						Tapjoy.TrackEvent(_isFirstLaunch ? _eventCategoryFirstTime : _eventCategoryGame,
							GameRoot.GetEventName(eventId), loadTime);
					}
					break;

				// игровые ошибки
				case GameEventId.Error:
					// Errors without ErrorReportEventArgs are not tracked at all.
					var errorEventArgs = args as ErrorReportEventArgs;
					if (errorEventArgs != null)
					{
						Tapjoy.TrackEvent(_eventCategoryErrors, errorEventArgs.ErrorType, errorEventArgs.Message);
					}
					break;

				// export players events
				case GameEventId.PlayerLowBalance:
				// AutoSpinDone has neither a placement name nor a priority, so its placement uses
				// the enum name and it ranks 0.
				case GameEventId.PlayerBigWin:
				case GameEventId.MiniGameUnlock:
				case GameEventId.AutoSpinDone:
					FireEvent(GameRoot.GetEventName(eventId));
					ShowAdvertising(eventId);
					break;

				case GameEventId.AppResume:
				// The Spin_ events have no placement names or priorities either, so they use their
				// enum names and rank 0.
				case GameEventId.Spin_50:
				case GameEventId.Spin_100:
				case GameEventId.Spin_200:
				case GameEventId.FromPushNotification:
					ShowAdvertising(eventId);
					break;

				default:
					FireEvent(GameRoot.GetEventName(eventId));
					break;
			}
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			AppTools.Console.Log(this, "Tapjoy v" + Tapjoy.Version);
			// Set once base initialization has run; no shown code sets it back to false.
			IsTapjoyAvailable = true;
		}

		#region Unity Internal

		private void Start()
		{
			// SDK debug output follows the game's debug-mode setting.
			Tapjoy.SetDebugEnabled(GameRoot.Info.Settings.IsDebugMode);
		}

		private void OnEnable()
		{
			// Handlers are added on enable and removed on disable, so a disabled manager gets no
			// SDK callbacks from these static events.
			Tapjoy.OnConnectSuccess += Tapjoy_OnConnectSuccess;
			TJPlacement.OnPurchaseRequest += Tapjoy_OnPurchaseRequest;
			TJPlacement.OnRewardRequest += Tapjoy_OnRewardRequest;
			TJPlacement.OnContentDismiss += Tapjoy_OnContentDismiss;
			TJPlacement.OnRequestFailure += Tapjoy_OnRequestFailure;
		}

		private void OnDisable()
		{
			Tapjoy.OnConnectSuccess -= Tapjoy_OnConnectSuccess;
			TJPlacement.OnPurchaseRequest -= Tapjoy_OnPurchaseRequest;
			TJPlacement.OnRewardRequest -= Tapjoy_OnRewardRequest;
			TJPlacement.OnContentDismiss -= Tapjoy_OnContentDismiss;
			TJPlacement.OnRequestFailure -= Tapjoy_OnRequestFailure;
		}

		private void Update()
		{
			// Nothing happens until an ad is pending and the SDK is connected, and only then does
			// the load timer advance.
			if (_placementToShow != GameEventId.Default && Tapjoy.IsConnected)
			{
				_timeLoadAd += Time.deltaTime;
				if (_activePlacement != GameEventId.Default)
				{
					// Ready content waits, frame after frame, until no purchase is busy; showing
					// it clears both the pending and the active event.
					if (_placement.IsContentReady())
					{
						if (_purchaseManager == null || !_purchaseManager.IsBusy)
						{
							_placement.ShowContent();
							_placementToShow = GameEventId.Default;
							_activePlacement = GameEventId.Default;
						}
					}
					else if (_activePlacement == GameEventId.Default || _timeLoadAd >= 20.0f)
					{
						// Content not ready after 20 seconds is abandoned, e.g. a request made at
						// 0 s is dropped once _timeLoadAd reaches 20.0, and the pending event is
						// discarded.
						_activePlacement = GameEventId.Default;
						_placementToShow = GameEventId.Default;
						_placement = null;
					}
				}
				else if (_placementToShow != _activePlacement)
				{
					// No request in flight: a placement is created for the pending event, e.g.
					// PlayerBigWin becomes "BigWin", and the timer restarts.
					_placement = TJPlacement.CreatePlacement(GetPlacementName(_placementToShow));
					_placement.RequestContent();
					_activePlacement = _placementToShow;
					_timeLoadAd = 0.0f;
				}
			}
		}

		private void Tapjoy_OnConnectSuccess()
		{
			// Created only on the first successful connect; later reconnects keep the same
			// placement for LoadAdForStore.
			if (_closeStore == null)
				_closeStore = TJPlacement.CreatePlacement(GetPlacementName(GameEventId.StoreClose));

			if (Connected != null)
			{
				Connected(this, EventArgs.Empty);
			}
		}

		private void Tapjoy_OnPurchaseRequest(TJPlacement placement, TJActionRequest request, string productId)
		{
			// Product ids containing either URL prefix are raised as deep links, and others as
			// purchases; with no subscribers the request is dropped.
			if (productId.Contains("gsnvds://") || productId.Contains("https://"))
			{
				if (DeepLinkRequested != null)
				{
					DeepLinkRequested(this, new TapjoyDeepLinkEventArgs(productId));
				}
			}
			else if (PurchaseRequested != null)
			{
				PurchaseRequested(this, new TapjoyPurchaseEventArgs(productId));
			}
		}

		private void Tapjoy_OnRewardRequest(TJPlacement placement, TJActionRequest request, string itemId, int quantity)
		{
			// Only the item id "credits", in any letter case, becomes a reward. Any other id is
			// raised as a deep link and its quantity is dropped.
			if (itemId.ToLowerInvariant().Equals("credits"))
			{
				if (RewardRequested != null)
				{
					RewardRequested(this, new TapjoyRewardEventArgs(itemId, quantity));
				}
			}
			else if (DeepLinkRequested != null)
			{
				DeepLinkRequested(this, new TapjoyDeepLinkEventArgs(itemId));
			}
		}

		private void Tapjoy_OnContentDismiss(TJPlacement placement)
		{
			// Runs for any dismissed placement, including those shown directly from TrackEvent,
			// not only the one in _placement.
			_activePlacement = GameEventId.Default;
			if (ContentDismissed != null)
			{
				ContentDismissed(this, EventArgs.Empty);
			}
		}

		private void Tapjoy_OnRequestFailure(TJPlacement placement, string error)
		{
			// Any placement failure, including preloaded ones, drops the pending ad rather than
			// retrying it.
			_activePlacement = GameEventId.Default;
			_placementToShow = GameEventId.Default;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Always tracked under "Game", and tracked again under "First time" on a first launch.
		/// </summary>
		private void FireEvent(string eventName, long value)
		{
			Tapjoy.TrackEvent(_eventCategoryGame, eventName, value);
			if (_isFirstLaunch)
			{
				Tapjoy.TrackEvent(_eventCategoryFirstTime, eventName, value);
			}
		}

		/// <summary>
		/// The value defaults to null when an event has no payload.
		/// </summary>
		private void FireEvent(string eventName, string value = null)
		{
			Tapjoy.TrackEvent(_eventCategoryGame, eventName, value);
			if (_isFirstLaunch)
			{
				Tapjoy.TrackEvent(_eventCategoryFirstTime, eventName, value);
			}

		}

		//android
		[System.Serializable]
		private class UnityPurchaseReceipt
		{
			/// <summary>
			/// Shape of the Unity IAP receipt JSON; Payload holds a second JSON string.
			/// </summary>
			public string Store;
			public string TransactionID;
			public string Payload;
		}

		[System.Serializable]
		private class PurchaseReceiptData
		{
			/// <summary>
			/// Fields read from the Google Play payload inside the receipt.
			/// </summary>
			public string json;
			public string signature;
		}

		[System.Serializable]
		private class PurchasedProductDetails
		{
			/// <summary>
			/// JsonUtility writes field names verbatim, so renaming any of these changes the JSON
			/// keys.
			/// </summary>
			public string productId;
			public string type;
			public string price;
			public string price_amount_micros;
			public string price_currency_code;
			public string title;
			public string description;
		}

		private void ParseGooglePlayReceipt(Product product, out string skuData, out string purchaseData, out string dataSignature)
		{
			// Two-step parse: the receipt JSON yields Payload, and Payload's JSON yields the
			// purchase data and signature.
			var unityPurchaseReceipt = JsonUtility.FromJson<UnityPurchaseReceipt>(product.receipt);
			var purchaseReceiptData = JsonUtility.FromJson<PurchaseReceiptData>(unityPurchaseReceipt.Payload);
			skuData = GetSkuDetails(product);
			purchaseData = purchaseReceiptData.json;
			dataSignature = purchaseReceiptData.signature;
		}

		private string GetSkuDetails(Product product)
		{
			// price_amount_micros is the localized price times one million in invariant format,
			// e.g. a price of 2 gives "2000000".
			ProductMetadata metadata = product.metadata;

			//формат обязательно должен соответствовать SkuDetails.createFromString в библиотеке InappBillingV3,
			//если он изменится в будущем, то и тут его нужно будет менять - единственный способ воспользоваться методом TrackPurchaseInGooglePlayStore
			var productDetails = new PurchasedProductDetails
				{
					productId = product.definition.storeSpecificId,
					type = "inapp",
					price = metadata.localizedPrice.ToString(NumberFormatInfo.InvariantInfo),
					price_amount_micros = (metadata.localizedPrice * 1000000).ToString(NumberFormatInfo.InvariantInfo),
					price_currency_code = metadata.isoCurrencyCode,
					title = metadata.localizedTitle,
					description = metadata.localizedDescription
				};

			return JsonUtility.ToJson(productDetails);
		}

		private void TrackPurchase(GameEventId eventId, PurchaseEventArgs args)
		{
			// Null args are ignored. Success sends the transaction id and credits, failure sends
			// the error text.
			if (args != null)
			{
				Product productData = args.ProductInfo;
				if (args.IsSuccess)
					Tapjoy.TrackEvent(_eventCategoryGame, GameRoot.GetEventName(eventId), productData.definition.storeSpecificId, productData.transactionID, args.TotalCredits);
				else
					Tapjoy.TrackEvent(_eventCategoryGame, GameRoot.GetEventName(eventId), productData.definition.storeSpecificId, args.Error);
			}
		}

		private void TrackPurchaseEx(GameEventId eventId, PurchaseEventArgs args)
		{
			if (args != null)
			{
				Product productData = args.ProductInfo;

				string skuData;
				string purchaseData;
				string dataSignature;
				ParseGooglePlayReceipt(productData, out skuData, out purchaseData, out dataSignature);

				// Placeholder text replaces empty values, so the SDK never receives an empty
				// purchase string or signature.
				if (String.IsNullOrEmpty(purchaseData))
					purchaseData = "PURCHASE_DATA_EMPTY";

				if (String.IsNullOrEmpty(dataSignature))
					dataSignature = "PURCHASE_SIGNATURE_EMPTY";

				Tapjoy.TrackPurchaseInGooglePlayStore(skuData, purchaseData, dataSignature);
			}
		}

		#endregion

		#region Private Utm Methods

		private string GetUtmValue(string nameParam)
		{
			// Off Android this always returns an empty string. On Android the Java parameter
			// string is fetched again on each call, three times per AppStart.
			var notificationManagerClass = Application.platform == RuntimePlatform.Android ? new AndroidJavaClass(fullClassName) : null;
			if (notificationManagerClass != null)
			{
				var strUtmParams = notificationManagerClass.CallStatic<String>("GetUtmParams");
				var utmValues = strUtmParams.Split('&');
				foreach (var utmValue in utmValues)
				{
					// Only pairs with exactly one '=' count, matched case-sensitively, first match
					// wins, e.g. "utm_source=x&utm_medium=y" with utm_medium gives "y".
					var param = utmValue.Split('=');
					if (param != null && param.Length == 2 && param[0].Equals(nameParam))
						return param[1];
				}
			}

			return String.Empty;
		}

		#endregion

		#region Private Ad Metods

		private string GetPlacementName(GameEventId eventId)
		{
			string name;
			// Events without an entry use their enum name, e.g. Spin_50 gives "Spin_50".
			if (_placementNames.TryGetValue(eventId, out name))
			{
				return name;
			}
			return eventId.ToString();
		}

		private void ShowAdvertising(GameEventId eventId)
		{
			// A pending PlayerLevelUp (20) is replaced by PlayerBigWin (100) but kept against
			// AppResume (1) or an equal priority. Unlisted events rank 0. If a request is already
			// in flight, Update still shows or drops that placement and clears both fields, so a
			// replacement made meanwhile is never requested.
			if (_placementToShow != GameEventId.Default)
			{
				int placementPriority = 0;
				int newPlacementPriority = 0;

				_placementPriority.TryGetValue(_placementToShow, out placementPriority);
				_placementPriority.TryGetValue(eventId, out newPlacementPriority);

				if (newPlacementPriority > placementPriority)
				{
					_placementToShow = eventId;
				}
			}
			else
			{
				_placementToShow = eventId;
			}
		}
		#endregion
	}
}
