/*
 * Provides the help dialog logic. After the level loads, it subscribes to the view's report and
 * copy events. Reporting opens the configured URL, or a built-in default when the config value is
 * null or empty, with the player id appended. Copying puts the user id text supplied by the view
 * on the clipboard.
 */
using System;
using System.Globalization;
using PrineFen.Foundation;

namespace BelriTra
{
	public sealed class HelpState : RalteroStateDialog
	{
		public HelpState()
		{
		}

		protected override void OnLevelLoaded()
		{
			base.OnLevelLoaded();
			
			HelpStateView stateView =
                ContentManager.GetComponent<HelpStateView>();

			if(stateView != null)
			{
				stateView.ReportProblemClick += OnReportProblemClick;
				stateView.TapToCopyUserId += OnTapToCopyUserId;
			}
		}

		private void OnReportProblemClick(object sender, EventArgs e)
		{
			var url = GameRoot.Info.Config.ReportProblemUrl;
			
			// default url
			if(string.IsNullOrEmpty(url))
			{
				url = "https://support.example/forms/report/";
			}

			// The id is formatted with the invariant culture, so the appended number carries no
			// locale-specific digits or grouping, e.g. "...def/Field10=12345".
			url = url + "def/Field10=" + GameRoot.Info.Player.Id.ToString(NumberFormatInfo.InvariantInfo);

			UnityEngine.Application.OpenURL(url);
		}

		private void OnTapToCopyUserId(object sender, EventArgs e)
		{
			var text = (e as DataEventArgs<string>).Value;
			UniClipboard.SetText(text);
		}
	}
}
