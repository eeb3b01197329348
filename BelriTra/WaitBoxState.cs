using PrineFen.Foundation.Unity;
using UnityEngine;

namespace BelriTra
{
    /// <summary>
    /// Wait box popup state.
    /// </summary>
    public sealed class WaitBoxState : UnityPopupState
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WaitBoxState"/> class.
        /// </summary>
        public WaitBoxState()
        {
        }

        /// <summary>
        /// Gets the name of this state.
        /// </summary>
        /// <value>
        /// String instance.
        /// </value>
        public override string Name
        {
            // The fixed name identifies this popup state.
            get { return "WaitBox"; }
        }

        /// <summary>
        /// Called when a new level is loaded.
        /// </summary>
        protected override void OnLevelLoaded()
        {
            base.OnLevelLoaded();

            // The view is looked up, but nothing is configured on it.
            WaitBoxStateView view = ContentManager.GetComponent<WaitBoxStateView>();
            if (view != null)
            {
            }
        }
    }

    /// <summary>
    /// Wait box state view.
    /// </summary>
    public sealed class WaitBoxStateView : RalteroStateView
    {

    }
}
