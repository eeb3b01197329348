using PrineFen.Foundation;

namespace BelriTra
{
    /// <summary>
    /// Mini-game load state arguments; also the base of MiniGameStateArgs.
    /// </summary>
    public class MiniGameLoadStateArgs : StateArgs
    {
        public MiniGameLoadStateArgs(ISlotConfig config, IMiniGameSummary miniGame, ITournament tournament, MiniGameLoadOperation loadOp)
        {
            SlotConfig = config;
            MiniGame = miniGame;
            Tournament = tournament;
            LoadOp = loadOp;
        }

        public ISlotConfig SlotConfig { get; private set; }

        public IMiniGameSummary MiniGame { get; private set; }

        public ITournament Tournament { get; private set; }

        /// <summary>
        /// Loads the slot's bundle, tournament info and ad; null when the resources come another way.
        /// </summary>
        public MiniGameLoadOperation LoadOp { get; private set; }
    }
}
