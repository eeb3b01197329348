/*
 * Popup state named "MessageBox". After its level loads, it finds the message box view,
 * initializes it with the controller's popup type and text, and exits with OkPressed when OK is
 * pressed.
 */
using System;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

namespace BelriTra
{
    public sealed class MessageBoxState : UnityPopupState
    {
        protected override void OnLevelLoaded()
        {
            base.OnLevelLoaded();

            MessageBoxStateView sceneBehaviour = ContentManager.GetComponent<MessageBoxStateView>();

            // If the view is missing, nothing is wired, so OK can never end this state.
            if (sceneBehaviour != null)
            {
                sceneBehaviour.OkPressed += OnOk;
                sceneBehaviour.Initialize(Controller.PopupType, Controller.Text);
            }
        }

        public override string Name { get { return "MessageBox"; } }

        private void OnOk(object sender, EventArgs args)
        {
            Exit(PopupCommandId.OkPressed);
        }
    }
}
