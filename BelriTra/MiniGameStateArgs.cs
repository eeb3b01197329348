using UnityEngine;

namespace BelriTra
{
    public class MiniGameStateArgs : MiniGameLoadStateArgs
    {
        /// <summary>
        /// Preloaded path: the base gets no load operation, and LoadOp2 and LoadOp3 stay null.
        /// </summary>
        public MiniGameStateArgs(ISlotConfig config, IMiniGameSummary miniGameInfo, ITournament tournament, IGameSlotResources resources, float loadTime)
            : base(config, miniGameInfo, tournament, null)
        {
            SlotResources = resources;
            LoadTime = loadTime;
        }

        public MiniGameStateArgs(ISlotConfig config, IMiniGameSummary miniGameInfo, ITournament tournament, MiniGameLoadOperation op)
            : base(config, miniGameInfo, tournament, op)
        {
        }

        /// <summary>
        /// Two-request path: the base gets no load operation, SlotResources stays null and LoadTime
        /// stays 0.
        /// </summary>
        public MiniGameStateArgs(ISlotConfig config,  IMiniGameSummary miniGameInfo, ITournament tournament,
            ResourceRequest op,
            ResourceRequest op2)
            : base(config, miniGameInfo, tournament, null)
        {
            LoadOp2 = op;
            LoadOp3 = op2;
        }

        public IGameSlotResources SlotResources { get; private set; }

        public float LoadTime { get; private set; }

        public ResourceRequest LoadOp2 { get; private set; }
        public ResourceRequest LoadOp3 { get; private set; }
    }
}
