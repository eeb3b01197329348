using PrineFen.Foundation;

namespace BelriTra
{
    /// <summary>
    /// Represents the interface of analytics service manager.
    /// </summary>
    public interface IKochavaManager : IServiceManager, IGameEventHandler, INamedContext
    {
        /// <summary>
        /// Initializes analytics service manager.
        /// </summary>
        /// <param name="isFirstLaunch">True is the application is launched for the first time.</param>
        void Initialize(bool isFirstLaunch);
    }
}
