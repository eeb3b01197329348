using System;
using PrineFen.Foundation.Unity;

namespace BelriTra
{
	/// <summary>
	/// Base of the analytics service managers: a service that ignores every game event until a
	/// derived manager handles it.
	/// </summary>
	public abstract class GenericAnalyticsManager : UnityServiceManager, IGameEventHandler
	{
		public virtual void SetUserIdentity(string userId)
		{
		}

		public virtual void TrackEvent(GameEventId eventId, EventArgs args)
		{
		}
	}
}
