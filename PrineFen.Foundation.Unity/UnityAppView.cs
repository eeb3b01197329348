using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// The view behaviour of a state's scene; Owner is the state that loaded the scene.
    /// </summary>
    public class UnityAppView : UnityMonoBehaviour, IAppView
    {
        /// <summary>The owner of the scene, normally its UnityAppState.</summary>
        public object Owner { get; set; }

        /// <summary>Called by the owning state's content manager once the scene is set up.</summary>
        internal void Initialize()
        {
            OnInitialize();
        }

        protected virtual void OnInitialize()
        {
        }

        /// <summary>
        /// Asks the owning state to exit; does nothing when the owner is not a state.
        /// </summary>
        protected void Exit()
        {
            var state = Owner as UnityAppState;
            if (state != null)
                state.Exit();
        }
    }
}
