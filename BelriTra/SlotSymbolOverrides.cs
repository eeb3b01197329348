/*
 * Holds one spin's replacements for variable-wild symbols: each such reel symbol maps to a copy
 * whose payout carries a drawn multiplier. SlotGame builds one of these per spin for the outcome.
 * Lookups through GetOverride fall back to the original symbol when it has no replacement.
 */
namespace BelriTra {
    using System.Collections.Generic;

    class SlotSymbolOverrides : ISlotSymbolOverrides
    {
        public SlotSymbolOverrides() {}

        public SlotSymbolOverrides(ISlotReel[] reels, ISlotRng[] variableWildRng)
        {
            // Reels are walked in order and, within each reel, symbols in order, so a reel's
            // multiplier RNG advances once for each variable-wild symbol on it.
            foreach (var reel in reels) {
                var varWildRng = variableWildRng[reel.Index];

                foreach (var symbol in reel) {
                    if (symbol.Tag == SymbolTagId.VariableWild || symbol.Tag == SymbolTagId.VariableWildSimple) {
                        var multiplierStop = varWildRng.NextStop();
                        // The drawn stop indexes the reel's VariableMultipliers, and the
                        // multiplier found there becomes the payout of the copy.
                        var multiplier = reel.VariableMultipliers[multiplierStop].Multiplier;
                        _overrides.Add(symbol, new SlotSymbolInstance(symbol, multiplier));
                    }
                }
            }
        }

        public ISlotSymbolInstance[] GetOverrides(SymbolTagId tag)
        {
            var list = new List<ISlotSymbolInstance>(_overrides.Count);
            foreach (var symbol in _overrides.Values) {
                if (symbol.Tag == tag)
                    list.Add(symbol);
            }
            return list.ToArray();
        }

        public ISlotSymbolInstance GetOverride(ISlotSymbolInstance symbol)
        {
            ISlotSymbolInstance outSymbol;
            // Null input, or a symbol without an override, comes back unchanged.
            return symbol == null || !_overrides.TryGetValue(symbol, out outSymbol) ? symbol : outSymbol;
        }

        /// <summary>
        /// Checks the original symbols (keys), whereas Contains checks the replacement copies
        /// (values).
        /// </summary>
        public bool ContainsOverrideFor(ISlotSymbolInstance symbol) { return symbol != null && _overrides.ContainsKey(symbol); }

        public bool IsEmpty { get { return _overrides.Count == 0; } }

        public int Count { get { return _overrides.Count; } }

        public bool Contains(ISlotSymbolInstance item) { return item != null && _overrides.ContainsValue(item); }

        public ISlotSymbolInstance[] ToArray()
        {
            var symbols = new ISlotSymbolInstance[_overrides.Count];
            _overrides.Values.CopyTo(symbols, 0);
            return symbols;
        }

        public IEnumerator<ISlotSymbolInstance> GetEnumerator() { return _overrides.Values.GetEnumerator(); }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return _overrides.Values.GetEnumerator(); }

        Dictionary<ISlotSymbolInstance, ISlotSymbolInstance> _overrides = new Dictionary<ISlotSymbolInstance, ISlotSymbolInstance>();
    }
}
