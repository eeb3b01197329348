using PrineFen.Foundation;

namespace BelriTra
{
    /// <summary>
    /// Represents deeplink processor.
    /// </summary>
    public interface IGameDeepLinkProcessor
    {
        /// <summary>
        /// Processes the specified deeplink.
        /// </summary>
        /// <param name="deepLink">The deeplink format (<app_deeplink>|<tapjoy_deeplink>).</param>
        /// <param name="stateManager">State switcher.</param>
        /// <returns>True.</returns>
        bool ProcessDeeplink(string deepLink, IAppStateSwitcher stateManager = null);

        /// <summary>
        /// Processes the deeplink (as it has been saved before).
        /// </summary>
        /// <param name="stateManager">State switcher.</param>
        /// <returns>True is the deeplink is supported; otherwise, false.</returns>
        bool ProcessDeeplink(IAppStateSwitcher stateManager = null);
    }
}
