/*
 * One bonus wheel segment: its fixed index, a weight for each of the two weight sets and its
 * payout.
 */
namespace BelriTra {
    class SlotWheelSymbolInstance : ISlotWheelSymbolInstance
    {
        public SlotWheelSymbolInstance(int index) { Index = index; }

        public int Index { get; private set; }

        public int Weight { get; set; }

        public int Weight2 { get; set; }

        public int Payout { get; set; }

        public int GetWeight(int index) { return index == 1 ? Weight2 : Weight; }

        /// <summary>
        /// Payout is left out of equality, and hashing by Index alone stays consistent with it
        /// because equal segments share an Index.
        /// </summary>
        public bool Equals(ISlotWheelSymbolInstance other) { return Index == other.Index && Weight == other.Weight && Weight2 == other.Weight2; }

        public override bool Equals(object obj) { return obj is ISlotWheelSymbolInstance ? Equals(obj as ISlotWheelSymbolInstance) : base.Equals(obj); }

        public override int GetHashCode() { return Index.GetHashCode(); }
    }
}
