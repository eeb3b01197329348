using PrineFen.Foundation;

namespace BelriTra
{
    /// <summary>
    /// Class for TournamentWinRewardStateArgs, extends StateArgs  
    /// </summary>  
    public class TournamentWinRewardStateArgs : StateArgs
    {
        /// <summary>
        /// Initializes a new instance of the tournament WinReward StateArgs class.
        /// </summary>
        /// <param name="rank">player's result</param>
        /// <param name="reward">Reward as Credits amount</param>
        public TournamentWinRewardStateArgs(int rank, long reward, string gameName)
        {
            // Values are set only here; the private setters keep them fixed after construction.
            Rank = rank;
            Reward = reward;
            MinigameName = gameName;
        }

        /// <summary>
        ///  Gets or sets Rank 
        /// </summary>
        public int Rank 
        { 
            get; private set; 
        }

        /// <summary>
        /// Gets or sets Reward as Credits amount.
        /// </summary>
        public long Reward 
        { 
            get; private set; 
        }

        /// <summary>
        /// Gets Mini game instance name
        /// </summary>
        public string MinigameName 
        { 
            get; private set; 
        }
    }
}
