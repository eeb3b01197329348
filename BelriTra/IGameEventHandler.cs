using System;

namespace BelriTra
{
    /// <summary>
    /// Represents an interface of the game events handler.
    /// </summary>
    public interface IGameEventHandler
    {
        /// <summary>
        /// Identifies a user and tags them to tracking events.
        /// </summary>
        /// <param name="userId">User's identity.</param>
        void SetUserIdentity(string userId);

        /// <summary>
        /// Handles specified event appropriately.
        /// </summary>
        /// <param name="eventId">Event id.</param>
        /// <param name="args">Event arguments.</param>
        void TrackEvent(GameEventId eventId, EventArgs args);
    }
}
