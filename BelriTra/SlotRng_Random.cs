/*
 * Draws values from one System.Random shared by every instance of this class.
 */
using System;

namespace BelriTra
{
    internal class SlotRng_Random : SlotRng
    {
        public SlotRng_Random(int[] weights) : base(weights)
        {

        }

        public override int Next(int maxValue)
        {
            return _rng.Next(maxValue);
        }

        static private Random _rng = new Random();
    }
}
