using PrineFen.Foundation;

namespace BelriTra
{
    /// <summary>
    /// Pay table arguments: the slot whose paytable is shown and its resources.
    /// </summary>
    public class PayTableStateArgs : StateArgs
    {
        public PayTableStateArgs(ISlotConfig config, IGameSlotResources resources)
        {
            SlotConfig = config;
            SlotResources = resources;
        }

        public ISlotConfig SlotConfig { get; private set; }

        public IGameSlotResources SlotResources { get; private set; }
    }
}
