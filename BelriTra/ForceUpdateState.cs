/*
 * Shows a forced-update dialog. Arguments arrive in OnPush as ForceUpdateStateArgs; once the level
 * loads, the view is initialized with their text and close-button flag. Without those arguments,
 * it uses a default message naming the product and hides the close button. Pressing OK opens a
 * store URL built from the app's bundle identifier.
 */
using System;
using PrineFen.Foundation;

namespace BelriTra
{
	public sealed class ForceUpdateState : RalteroStateDialog
	{
		private ForceUpdateStateArgs _args;
		
		public ForceUpdateState()
		{
		}

		protected override void OnPush(StateArgs args)
		{
			base.OnPush(args);
			// `as` yields null when the arguments are missing or of another type, and that null
			// selects the default message below.
			_args = args as ForceUpdateStateArgs;
		}

		protected override void OnLevelLoaded()
		{
			base.OnLevelLoaded();
			
			var content = ContentManager.GetComponent<ForceUpdateStateView>();
			if (content != null)
			{
				content.OkPressed += OnOk;
				
				if (_args != null)
				{
					content.Initialize(_args.Text, _args.ShowCloseButton);
				}
				else
				{
					content.Initialize(string.Format("Please update to the latest version of {0}.", UnityEngine.Application.productName), false);
				}
			}
		}
		
		private void OnOk(object sender, EventArgs args)
		{
			UnityEngine.Application.OpenURL("market://details?id=" + UnityEngine.Application.bundleIdentifier);
		}
	}

	public class ForceUpdateStateArgs : StateArgs
	{
		public string Text { get; set; }
		public bool ShowCloseButton { get; set; }
	}
}
