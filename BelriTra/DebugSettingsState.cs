/*
 * Lets a debug build pick which backend server to use. DebugSettingsEventArgs carries the chosen
 * ServerId from DebugSettingsStateView. DebugSettingsState subscribes to that view's event on
 * first activation; when a server is selected, it stores the id in the game settings and switches
 * to LoadingState.
 */
using System;
using PrineFen.Foundation;

namespace BelriTra
{
	public sealed class DebugSettingsEventArgs : EventArgs
	{
		public DebugSettingsEventArgs()
		{
		}

		public ServerId ServerId
		{
			get;
			set;
		}
	}

	public sealed class DebugSettingsState : RalteroState
	{
		public DebugSettingsState()
		{
		}

		protected override void OnActivate(bool firstActivate)
		{
			base.OnActivate(firstActivate);

            if(firstActivate)
            {
                DebugSettingsStateView content = ContentManager.GetComponent<DebugSettingsStateView>();

                if(content != null)
                {
                    content.SettingsSelected += OnSettingsSelected;
                }
            }
		}

		private void OnSettingsSelected(object sender, DebugSettingsEventArgs e)
		{
            GameRoot.Info.Settings.ServerId = e.ServerId;
			// The id is stored before SetState, so code running under LoadingState already finds
			// the new choice in settings.
			StateManager.SetState<LoadingState>((StateArgs)null);
		}
	}
}
