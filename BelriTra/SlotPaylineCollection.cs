/*
 * Keeps paylines in insertion order in a list and exposes them by position, by id and by
 * enumeration; SlotConfig clears and refills it on each load.
 */
using System.Collections;
using System.Collections.Generic;

namespace BelriTra
{
    internal class SlotPaylineCollection : ISlotPaylineCollection
    {
        private readonly List<ISlotPayline> _paylines = new List<ISlotPayline>(16);

        public SlotPaylineCollection()
        {
        }

        public SlotPaylineCollection(ISlotPayline[] paylines)
        {
            foreach (ISlotPayline payline in paylines)
            {
                _paylines.Add(payline);
            }
        }

        public void Add(int id, int[] rows, ISlotReel[] reels)
        {
            _paylines.Add(new SlotPayline(id, rows, reels));
        }

        public void Clear()
        {
            _paylines.Clear();
        }

        public int Count { get { return _paylines.Count; } }
        /// <summary>
        /// Indexes by position, not by id: index 0 holds the first payline added.
        /// </summary>
        public ISlotPayline this[int paylineIndex] { get { return _paylines[paylineIndex]; } }
        /// <summary>
        /// A linear scan returns the first payline with that id, or null when none matches; ids
        /// from ReadPaylines can have gaps, so an id is not a position.
        /// </summary>
        public ISlotPayline GetPaylineById(int paylineId)
        {
            foreach (ISlotPayline payline in _paylines)
            {
                if (payline.Id == paylineId)
                    return payline;
            }
            return null;
        }

        public IEnumerator<ISlotPayline> GetEnumerator() { return _paylines.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _paylines.GetEnumerator(); }
    }
}
