namespace BelriTra
{
    /// <summary>
    /// One leaderboard row as read by Tournament.
    /// </summary>
    internal class LeaderboardItem : ILeaderboardItem
    {
        public int UserId { get; set; }
        public string Name { get; set; }
        public string FacebookId { get; set; }
        public int Rank { get; set; }
        public int TournamentPoints { get; set; }
        public int Reward { get; set; }
        public bool IsBot { get; set; }
    }
}
