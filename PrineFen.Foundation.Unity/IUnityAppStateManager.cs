using System;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// A state manager whose requests are made relative to a reference state on its stack.
    /// </summary>
    public interface IUnityAppStateManager : IAppStateManager
    {
        IAppStateHandle PushState(Type stateType, UnityAppState referenceState, StateArgs args);

        void SetState(Type stateType, UnityAppState referenceState, StateArgs args);

        void PopState(UnityAppState referenceState);

        void PopAll(UnityAppState referenceState);
    }
}
