namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Available AppState Transitions.
    /// </summary>
    public interface IUnityAppStateTransitionFactory
    {
        /// <summary>
        /// Create a FadeTransition to be performed by the Application Statemanager.
        /// </summary>
        /// <returns>The constructed FadeTransition instance.</returns>
        IUnityAppFadeTransition GetFadeTransition();
    }
}
