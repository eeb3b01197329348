using System;
using PrineFen.Foundation;

namespace BelriTra
{
	/// <summary>
	/// Sends the game events to Kochava under the names GameRoot gives them; a text or number
	/// carried by the event goes with it as its data.
	/// </summary>
	public class KochavaManager : GenericAnalyticsManager, IKochavaManager
	{
		/// <summary>
		/// The first launch is reported once, as the "FirstLaunch" event.
		/// </summary>
		public void Initialize(bool isFirstLaunch)
		{
			if (isFirstLaunch)
			{
				Kochava.FireEvent("FirstLaunch", null);
			}
		}

		public override void TrackEvent(GameEventId eventId, EventArgs args)
		{
			string data = null;
			if (args is DataEventArgs<string>)
				data = ((DataEventArgs<string>)args).Value;
			else if (args is DataEventArgs<int>)
				data = ((DataEventArgs<int>)args).Value.ToString();
			Kochava.FireEvent(GameRoot.GetEventName(eventId), data);
		}
	}
}
