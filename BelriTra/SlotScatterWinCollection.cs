/*
 * Provides a payrule collection whose new entries are scatter wins tied to the collection's
 * paytable.
 */
namespace BelriTra
{
    internal class SlotScatterWinCollection : SlotPayruleCollection<ISlotScatterWin>, ISlotScatterWinCollection
    {
        public SlotScatterWinCollection(SlotPaytable paytable) : base(paytable) { }
        protected override ISlotScatterWin CreatePayrule() { return new SlotScatterWin(Paytable); }
    }
}
