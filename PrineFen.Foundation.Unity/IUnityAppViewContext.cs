namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// The services a view reaches through its AppTools.
    /// </summary>
    public interface IUnityAppViewContext
    {
        IUnityAudioManager AudioManager { get; }

        IConsole Console { get; }

        IUserSettings UserSettings { get; }
    }
}
