/*
 * Holds the symbols, background and reels objects of one slot.
 */
using UnityEngine;

namespace BelriTra
{
    public class SlotData
    {
        public GameObject Symbols { get; set; }

        public GameObject Background { get; set; }

        public GameObject Reels { get; set; }
    }
}
