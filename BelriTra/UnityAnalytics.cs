/*
 * Analytics manager named "UnityAnalytics" that passes the player id straight to Unity Analytics,
 * null or empty included, with no checks of its own.
 */
using System;
using UnityEngine.Analytics;

namespace BelriTra
{
	public class UnityAnalytics : GenericAnalyticsManager, IUnityAnalytics
	{
		public UnityAnalytics()
		{
		}

		public override void SetUserIdentity(string userId)
		{
			Analytics.SetUserId(userId);
		}

		public override void TrackEvent(GameEventId eventId, EventArgs args)
		{
		}

		public override string Name
		{
			get
			{
				return "UnityAnalytics";
			}
		}
	}
}
