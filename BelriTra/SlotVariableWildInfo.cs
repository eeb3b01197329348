/*
 * One variable-wild multiplier choice with its weight in each of the two weight sets; GetWeight(1)
 * picks the second.
 */
namespace BelriTra {
    class SlotVariableWildInfo : ISlotVariableWildInfo
    {
        public int Multiplier { get; set; }

        public int Weight { get; set; }

        public int Weight2 { get; set; }

        public int GetWeight(int index) { return index == 1 ? Weight2 : Weight; }
    }
}
