using System.Collections;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// A visual switch between two states, run as a coroutine.
    /// </summary>
    public interface IUnityAppStateTransition
    {
        bool IsActive { get; }

        IEnumerator Execute(UnityAppViewController stateFrom, UnityAppViewController stateTo);
    }
}
