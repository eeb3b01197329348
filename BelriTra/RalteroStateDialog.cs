using System.Collections;
using UnityEngine;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

namespace BelriTra
{
    /// <summary>
    /// Dialog states appear and close with no fade.
    /// </summary>
    public abstract class RalteroStateDialog : RalteroState
    {
        protected RalteroStateDialog() 
            : base()
        {
        }

        /// <summary>
        /// Gets the presentation mode of this instance of the state and binded view.
        /// </summary>
        /// <value>
        /// State instance presentation mode.
        /// </value>
        public override StatePresentationModeId PresentationMode 
        {
            // Always Dialog, which also keeps the base OnGUI overlay from drawing.
            get { return StatePresentationModeId.Dialog; }
        }

        protected override IEnumerator PlayPushAnimation(PdaStackOperationId op)
        {
            // No enumerator is returned, so there is no push animation.
            return null;
        }

        protected override IEnumerator PlayPopAnimation(PdaStackOperationId op)
        {
            return null;
        }
    }
}
