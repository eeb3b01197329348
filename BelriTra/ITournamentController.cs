namespace BelriTra
{
    /// <summary>
    /// Represents Tournament controller interface.
    /// </summary> 
    public interface ITournamentController
    {
        /// <summary>
        /// Initialize the Tournament controller.
        /// </summary>
        /// <param name="slotTournament">Slottournament info.</param>
        /// <param name="serverApi">Server API isntance.</param>
        /// <param name="fbApi">FB API isntace.</param>
        /// <param name="userId">user ID.</param>
        void Initialize(ITournament slotTournament , IServerApi serverApi, IFacebookApi fbApi, int userId);
        
        /// <summary>
        /// Update tournament and update result Ui leaderboard player candidate value.
        /// </summary>
        /// <param name="winAmount">Win amount on spin result.</param>
        void UpdateTournament(long winAmount);
        
        /// <summary>
        /// Update tournament and update result Ui leaderboard player candidate value.
        /// </summary>
        void UpdateTournament();
    }
}
