/*
 * Describes a ranked, indexable leaderboard and its entries, each with user identity, rank,
 * tournament points, reward and a bot flag.
 */
using System.Collections.Generic;

namespace BelriTra
{
    public interface ILeaderboard : IEnumerable<ILeaderboardItem>
    {
        int Count { get; }

        ILeaderboardItem this[int index] { get; }
    }

    public interface ILeaderboardItem
    {
        int UserId { get; }

        string Name { get; }

        string FacebookId { get; }

        int Rank { get; }

        int TournamentPoints { get; }

        int Reward { get; }

        bool IsBot { get; }
    }
}
