/*
 * Picks a weighted stop. The constructor builds a running-total table; NextStop draws a uniform
 * value below the total from the subclass's Next and returns the first index whose running total
 * exceeds it.
 */
using System;

namespace BelriTra
{
    internal abstract class SlotRng : ISlotRng
    {
        public abstract int Next(int maxValue);

        protected SlotRng(int[] weights)
        {
            if (weights.Length == 0)
            {
                throw new ArgumentException("Input array cannot have zero length", "weights");
            }

            // Weights 3, 1, 2 give the table 3, 4, 6 with total 6: draws 0-2 pick 0, 3 picks 1,
            // and 4-5 pick 2. A zero weight is never picked.
            _rngTable = new int[weights.Length];
            for (int i = 0; i < weights.Length; i++)
            {
                _maxValue += weights[i];
                _rngTable[i] = _maxValue;
            }
        }

        public int NextStop()
        {
            return GetRngTableIndex();
        }

        private int GetRngTableIndex()
        {
            int r = Next(_maxValue);
            for (int i = 0; i < _rngTable.Length; i++)
            {
                if (r < _rngTable[i])
                {
                    return i;
                }
            }
            return -1;
        }

        private int[] _rngTable;
        private int _maxValue;
    }
}
