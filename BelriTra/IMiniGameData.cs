namespace BelriTra
{
    /// <summary>
    /// Represents an interface for a mini-game data holder.
    /// </summary>
    public interface IMiniGameData
    {
        /// <summary>
        /// Gets a reference to the slot game instance.
        /// </summary>
        ISlotGame SlotGame { get; }

        /// <summary>
        /// Gets a reference to the slot config.
        /// </summary>
        ISlotConfig SlotConfig { get; }

        /// <summary>
        /// Gets a reference to the scene behaviour script.
        /// </summary>
        IGameSlotView SlotView { get; }

        /// <summary>
        /// Gets a reference to the resources object.
        /// </summary>
        IGameSlotResources SlotResources { get; }

        /// <summary>
        /// Gets a reference to the SlotSpinResults object.
        /// </summary>
        ISlotSpinResults SlotSpinResults { get; }

        /// <summary>
        /// Gets a reference to the SlotTournament object.
        /// </summary>
        ITournament SlotTournament { get; }
    }
}
