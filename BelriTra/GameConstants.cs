/*
 * Holds game-wide constants: float timings for game flow and animations, web page addresses, and
 * message texts for popups. Several messages are composite format strings whose numbered
 * placeholders must be filled by string.Format in matching order. Because these are const, their
 * values are compiled into each calling assembly, so a change needs those callers rebuilt.
 */
namespace BelriTra
{
    /// <summary>
    /// Game contstant values.
    /// </summary>
    public static class GameConstants
    {
        /// <summary>
        /// Game flow.
        /// </summary>
        public const float SplashShowTimeout = 3; 
        /// <summary>
        /// The timing values below are plain floats; their unit depends on the code that reads
        /// them.
        /// </summary>
        public const float FadeEffectTimeout = 0.7f;
        public const float DefaultBalanceAnimationTime = 2;
        public const float LevelProgressAnimationTime = 2;
        public const float LevelProgressAnimationFadeInTime = 0.25f;
        public const float LevelProgressAnimationFadeOutTime = 0.5f;
        public const float AutoSpinMenuAnimationTime = 0.25f;

        /// <summary>
        /// URLs.
        /// </summary>
        public const string UrlReportProblem = "https://support.company.example/forms/report-problem/";
        public const string UrlPrivacyPolicy = "https://www.company.example/corporate/privacy.html";
        public const string UrlTermsOfService = "https://www.company.example/corporate/terms.html";

        /// <summary>
        /// Error and info messages.
        /// </summary>
        public const string MsgAppNeedsUpdate = "Please update to the latest version of {app_name}.";
        public const string MsgAppLoadFailed = "Game can not be loaded. Please check your internet connection and try again.";
        public const string MsgAppOfflineMode = "The game is running in off-line mode. Some of the features are not available. Please check your internet connection and restart the game.";
        /// <summary>
        /// Takes one argument, the mini-game name, for {0}.
        /// </summary>
        public const string MsgMiniGameLoadFailed = "{0} can not be loaded. Please check your internet connection and try again.";
        /// <summary>
        /// Starts with a space and uses {1} before {0}, so argument order matters: {0} is the
        /// mini-game and {1} the app name.
        /// </summary>
        public const string MsgMiniGameNeedsAppUpdate = " Please update to the latest version of {1} to play {0}.";
        public const string MsgMiniGameNeedsInternet = "{0} can not be loaded. Please check your internet connection and try again.";
        public const string MsgMiniGameNotAvailable = "{0} is not available. Please contact the game support team.";
        /// <summary>
        /// Needs three arguments; for example, string.Format with "X", 3 and 10 ends in "(current:
        /// 3, required: 10)."
        /// </summary>
        public const string MsgMiniGameNotEligible = "{0} cannot be opened because player level is too low (current: {1}, required: {2}).";
        public const string MsgMiniGameException = "Something went wrong. Please contact our support team regarding this issue.";
        public const string MsgStorePurchaseFailed = "Something went wrong. No credits will be added to your balance. Please contact our support team regarding this issue.";
        /// <summary>
        /// {0} receives the restored credit amount.
        /// </summary>
        public const string MsgStorePurchaseRestored = "Pending purchase of {0} credits has been restored. Your balance has been updated. Good luck!";
        public const string MsgStoreInvalidReceipt = "Something went wrong. No credits will be added to your balance. Please contact our support team regarding this issue.";
        /// <summary>
        /// These three store messages take one argument, the item being purchased.
        /// </summary>
        public const string MsgStoreIsBusy = "Cannot purchase {0} because the store is busy at the moment. Please try again later.";
        public const string MsgStoreOfflineMode = "Cannot purchase {0} because the application is running in off-line mode. Please check your internet connection and restart the game.";
        public const string MsgStoreNotInitialized = "Cannot purchase {0} because the store is not initialized.";
        /// <summary>
        /// StoreState shows this when the server is offline, the platform is not Android, iPhone or
        /// the editor, or the purchase manager is still uninitialized after its 20-unit wait.
        /// </summary>
        public const string MsgStoreNotAvailable = "Store is not available at this time. Please try again later.";
        public const string MsgPiggyBankNotAvailable = "Piggy bank is not available at this time. Please try again later.";
    }
}
