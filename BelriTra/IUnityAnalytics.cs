using PrineFen.Foundation;

namespace BelriTra
{
    /// <summary>
    /// Represents the interface of the engine's analytics service manager.
    /// </summary>
    public interface IUnityAnalytics : IServiceManager, IGameEventHandler, INamedContext
    {
    }
}
