/*
 * Pairs an upper and a lower HUD as one element.
 */
namespace BelriTra
{

    public interface IUniversalHud : IHudElement
    {
        IUpperHud Upper { get; }
        ILowerHud Lower { get; }

        void StopRollups();
    }
}
