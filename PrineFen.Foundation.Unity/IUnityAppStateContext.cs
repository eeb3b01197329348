namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// The services a state or service manager reaches through its AppTools: the view context, the
    /// app services and the popups.
    /// </summary>
    public interface IUnityAppStateContext : IUnityAppViewContext, IAppServices, IAppTools
    {
        // Declared again so that a lookup through this interface is not ambiguous.
        new IConsole Console { get; }

        new IUserSettings UserSettings { get; }

        IUnityResourceManager ResourceManager { get; }

        IUnitySceneManager SceneManager { get; }
    }
}
