/*
 * Wraps a random stop source, and each Spin call returns the next stop from the injected
 * generator.
 */
using PrineFen.Foundation;

namespace BelriTra
{
    internal class SlotPostPurchaseGame : ISlotPostPurchaseGame
    {
        private readonly ISlotRng _rng;
        private readonly float[] _multipliers;

        public SlotPostPurchaseGame(ISlotRng rng, float[] multipliers)
        {
            _rng = rng;
            _multipliers = multipliers;
        }

        public int Spin()
        {
            return _rng.NextStop();
        }
    }
}
