using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    /// <summary>A MonoBehaviour with access to the app's view context.</summary>
    public class UnityMonoBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Looked up on every access; null while no app root exists.
        /// </summary>
        protected IUnityAppViewContext AppTools
        {
            get { return UnityAppRoot.GetAppViewContext(); }
        }
    }
}
