/*
 * Declares a tournament for one mini-game, loaded from JSON, with three events: Started, Updated,
 * and Finished, which carries a rank and reward. It also exposes the prize pool, winner count,
 * time remaining and the leaderboard.
 */
using System;

namespace BelriTra
{
    public class TournamentEventArgs : EventArgs
    {
        public int Rank { get; internal set; }
        public long Reward { get; internal set; }
    }

    public interface ITournament : IJsonSerializable
    {
        event EventHandler Started;
        event EventHandler<TournamentEventArgs> Finished;
        event EventHandler Updated;

        bool IsEnabled { get; }
        bool IsActive { get; }
        int MiniGameId { get; }
		string MiniGameName { get; }
        long PrizePool { get; }
		long Reward { get; }
		int Winners { get; }
        TimeSpan TimeRemaining { get; }
        ILeaderboard Leaderboard { get; }
    }
}
