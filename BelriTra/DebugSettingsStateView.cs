/*
 * Handles the four server buttons. Each records one ServerId in _serverId and then calls Continue,
 * which raises SettingsSelected with that id if anyone has subscribed. The field only carries the
 * choice from the click to the event within a single call.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace BelriTra
{
    public sealed class DebugSettingsStateView : RalteroStateView
    {
		public event EventHandler<DebugSettingsEventArgs> SettingsSelected;

		private ServerId _serverId;

		public void OnDevelopmentServerClick()
        {
            _serverId = ServerId.Development;
            Continue();
        }

		public void OnStagingServerClick()
		{
            _serverId = ServerId.Staging;
			Continue();
		}

        public void OnPreproductionServerClick()
		{
            _serverId = ServerId.Preproduction;
			Continue();
		}

        public void OnProductionServerClick()
		{
            _serverId = ServerId.Production;
			Continue();
		}

        private void Continue()
        {
            // With no subscriber the click does nothing visible, though _serverId still keeps the
            // latest choice.
            if(SettingsSelected != null)
            {
                SettingsSelected(this, new DebugSettingsEventArgs
                {
                    ServerId = _serverId
                });
            }
        }
    }
}
