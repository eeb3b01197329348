using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Base of the app's service behaviours; UnityUtility.CreateServiceManager calls OnInitialize
    /// right after the behaviour has been added.
    /// </summary>
    public class UnityServiceManager : UnityMonoBehaviour, IServiceManager, INamedContext
    {
        /// <summary>The app's state context; null while no app root exists.</summary>
        protected new IUnityAppStateContext AppTools
        {
            get { return UnityAppRoot.GetAppStateContext(); }
        }

        /// <summary>Gets the service name; by default, the name of its type.</summary>
        public virtual string Name
        {
            get { return GetType().Name; }
        }

        internal void Initialize()
        {
            OnInitialize();
        }

        protected virtual void OnInitialize()
        {
        }
    }
}
