/*
 * Carries a mini-game's config, summary and tournament plus its load source, set by one of three
 * constructors: preloaded resources with a load time, a load operation, or two pending Unity
 * resource requests.
 */
using UnityEngine;

namespace BelriTra
{
    public class MiniGameStateArgs : MiniGameLoadStateArgs
    {
        /// <summary>
        /// Preloaded path: the base gets no load operation, and ResourcesRequest and ConfigRequest stay null.
        /// </summary>
        public MiniGameStateArgs(ISlotConfig config, IMiniGameSummary miniGameInfo, ITournament tournament, IGameSlotResources resources, float loadTime)
            : base(config, miniGameInfo, tournament, null)
        {
            SlotResources = resources;
            LoadTime = loadTime;
        }

        /// <summary>
        /// Only the base gets data here, so SlotResources, LoadTime and both requests keep their
        /// defaults.
        /// </summary>
        public MiniGameStateArgs(ISlotConfig config, IMiniGameSummary miniGameInfo, ITournament tournament, MiniGameLoadOperation op)
            : base(config, miniGameInfo, tournament, op)
        {
        }

        /// <summary>
        /// The base gets a null operation, so loading is tracked only through these two requests.
        /// </summary>
        public MiniGameStateArgs(ISlotConfig config,  IMiniGameSummary miniGameInfo, ITournament tournament,
            ResourceRequest resourcesRequest,
            ResourceRequest configRequest)
            : base(config, miniGameInfo, tournament, null)
        {
            ResourcesRequest = resourcesRequest;
            ConfigRequest = configRequest;
        }

        /// <summary>
        /// Only the preloaded constructor sets this.
        /// </summary>
        public IGameSlotResources SlotResources { get; private set; }

        public float LoadTime { get; private set; }

        public ResourceRequest ResourcesRequest { get; private set; }
        public ResourceRequest ConfigRequest { get; private set; }
    }
}
