namespace BelriTra
{
    /// <summary>
    /// RALTERO gameplay event id.
    /// </summary>
    public enum GameEventId
    {
        /// <summary>
        /// Default event id.
        /// </summary>
        Default,


        /// <summary>
        /// App start event tracking ID.
        /// </summary>
        AppStart,

        /// <summary>
        /// App resume event tracking ID.
        /// </summary>
        AppResume,

        /// <summary>
        /// App close event tracking ID.
        /// </summary>
        AppClose,


        /// <summary>
        /// New player login event id.
        /// </summary>
        PlayerLogin,

        /// <summary>
        /// Player login success event id.
        /// </summary>
        PlayerLoginSuccess,

        /// <summary>
        /// PlayerLevelUp event tracking ID.
        /// </summary>
        PlayerLevelUp,

        /// <summary>
        /// Player low balance event id.
        /// </summary>
        PlayerLowBalance,

        /// <summary>
        /// Player out of tokens event id.
        /// </summary>
        PlayerOutOfTokens,

        /// <summary>
        /// Player big win event id.
        /// </summary>
        PlayerBigWin,


        /// <summary>
        /// Player select item to buy event.
        /// </summary>
        StorePurchaseInitiated,

        /// <summary>
        /// Player confirms purchase and product is delivered event.
        /// </summary>
        StorePurchaseComplete,

        /// <summary>
        /// Player's purchase failed event.
        /// </summary>
        StorePurchaseFailed,

        /// <summary>
        /// Player cancels purchase after Buy button is pressed event.
        /// </summary>
        StorePurchaseCancelled,

        /// <summary>
        /// Purchase validated successfuly event.
        /// </summary>
        StorePurchaseVerified,

        /// <summary>
        /// Event tracking ID that is triggered when a purchase validation was failed.
        /// </summary>
        StorePurchaseValidationFailed,

        /// <summary>
        /// StoreOpen event tracking ID.
        /// </summary>
        StoreOpen,

        /// <summary>
        /// StoreClose event tracking ID.
        /// </summary>
        StoreClose,


        /// <summary>
        /// Login scene enter event id.
        /// </summary>
        LoginEnter,

        /// <summary>
        /// Lobby scene enter event id.
        /// </summary>
        LobbyEnter,

        /// <summary>
        /// Mini-game enter initiated event id.
        /// </summary>
        MiniGameEnterInitiated,

        /// <summary>
        /// Mini-game enter event id.
        /// </summary>
        MiniGameEnter,

        /// <summary>
        /// Player unlocks new level event id.
        /// </summary>
        MiniGameUnlock,


        /// <summary>
        /// "Auto spin" menu is selected.
        /// </summary>
        AutoSpinInitiated,

        /// <summary>
        /// Auto spin end event tracking ID.
        /// </summary>
        AutoSpinDone,

        /// <summary>
        /// Spin event tracking IDs.
        /// </summary>
        Spin_1,
        /// <summary>
        /// The spin ids follow in this order; the members have no explicit values, so inserting one
        /// shifts the numbers of every member after it.
        /// </summary>
        Spin_10,
        Spin_50,
        Spin_100,
        Spin_200,

        /// <summary>
        /// FromPushNotification event tracking ID.
        /// </summary>
        FromPushNotification,

        /// <summary>
        /// Hourly bonus collected.
        /// </summary>
        HourlyBonusCollected,

        /// <summary>
        /// Player press 'back' in mini-games (not 'back to lobby')
        /// </summary>
        ReturnToLobby,

        /// <summary>
        /// Deeplink event tracking ID.
        /// </summary>
        DeepLink,


        /// <summary>
        /// Error event tracking ID.
        /// </summary>
        Error
    }
}
