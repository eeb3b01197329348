/*
 * Keeps the registry of symbols by name and the placed symbol instances built from them. The
 * collection always holds the blank symbol, added at construction and again after Clear. It looks
 * symbols up by exact name or, as a fallback or alone, by family. SlotSymbolInstance copies a
 * symbol's properties and adds its reel, position, two weights and tag, and its equality combines
 * the base symbol's equality with those fields.
 */
namespace BelriTra {
    using System;
    using System.Collections.Generic;

    class SlotSymbolCollection : ISlotSymbolCollection
    {
        public SlotSymbolCollection()
        {
            // Count is therefore at least 1 even before any symbol is added.
            _symbols.Add(SlotSymbol.BlankName, SlotSymbol.Blank);
        }

        public ISlotSymbol Add(string symbolName, string familyName)
        {
            // A null, empty or already used name returns null rather than throwing, so callers
            // must check the result.
            if (!string.IsNullOrEmpty(symbolName) && !_symbols.ContainsKey(symbolName))
            {
                var symbol = new SlotSymbol(this, symbolName, familyName);
                _symbols.Add(symbolName, symbol);
                return symbol;
            }
            else
                return null;
        }

        public void Clear()
        {
            _symbols.Clear();
            _symbols.Add(SlotSymbol.BlankName, SlotSymbol.Blank);
        }

        public int Count { get { return _symbols.Count; } }

        /// <summary>
        /// The indexer throws for an unknown name, as Dictionary does; GetSymbol returns null
        /// instead.
        /// </summary>
        public ISlotSymbol this[string symbolName] { get { return _symbols[symbolName]; } }

        public ISlotSymbol GetSymbol(string symbolName)
        {
            ISlotSymbol symbol;
            if (!string.IsNullOrEmpty(symbolName) && _symbols.TryGetValue(symbolName, out symbol))
                return symbol;

            return null;
        }

        public ISlotSymbol[] GetSymbols(string[] names, bool checkSymbolFamilies)
        {
            if (names != null) {
                var list = new List<ISlotSymbol>(4);
                ISlotSymbol symbol;

                // A name that matches no symbol adds every symbol whose family contains it;
                // matched names are taken as symbols only. The result can hold duplicates when
                // names repeat or matched families overlap.
                if (checkSymbolFamilies) {
                    foreach (var name in names) {
                        if (_symbols.TryGetValue(name, out symbol))
                            list.Add(symbol);
                        else
                        {
                            // if no such symbol exists then check if symbol family exists with that name
                            foreach (var s in _symbols.Values) {
                                if (s.Family.Contains(name))
                                    list.Add(s);
                            }
                        }
                    }
                }
                else {
                    // Without the flag, unknown names are skipped silently.
                    foreach (var name in names) {
                        if (_symbols.TryGetValue(name, out symbol))
                            list.Add(symbol);
                    }
                }

                return list.ToArray();
            }

            // A null names array yields an empty array, not null.
            return new ISlotSymbol[0];
        }

        public ISlotSymbol[] GetSymbols(string name, bool checkSymbolName)
        {
            if (name != null) {
                var list = new List<ISlotSymbol>(4);
                // The exact name wins, and families are tried only when it is missing.
                if (checkSymbolName) {
                    ISlotSymbol symbol;
                    if (_symbols.TryGetValue(name, out symbol))
                        list.Add(symbol);
                    else
                    {
                        // if no such symbol exists then check if symbol family exists with that name
                        foreach (var s in _symbols.Values) {
                            if (s.Family.Contains(name))
                                list.Add(s);
                        }
                    }
                }
                else {
                    // Only families are searched here, even if a symbol has exactly this name.
                    foreach (var symbol in _symbols.Values) {
                        if (symbol.Family.Contains(name))
                            list.Add(symbol);
                    }
                }

                return list.ToArray();
            }

            return new ISlotSymbol[0];
        }

        public IEnumerator<ISlotSymbol> GetEnumerator() { return _symbols.Values.GetEnumerator(); }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return _symbols.Values.GetEnumerator(); }

        readonly Dictionary<string, ISlotSymbol> _symbols = new Dictionary<string, ISlotSymbol>();
    }

    /// <summary>
    /// A symbol placed at a reel position: it copies the pattern's type, payout, priority and
    /// substitutes, and adds reel index, position index, both weights and tag.
    /// </summary>
    class SlotSymbolInstance : SlotSymbol, ISlotSymbolInstance
    {
        internal SlotSymbolInstance(ISlotSymbol pattern, int reelIndex, int index, int weight, int weight2, SymbolTagId tag) :
            base(pattern.ParentCollection, pattern.Name, pattern.Family)
        {
            _symbol = pattern;
            Type = pattern.Type;
            Payout = pattern.Payout;
            Priority = pattern.Priority;
            SubstituteList = pattern.SubstituteList;
            ReelIndex = reelIndex;
            Index = index;
            Weight = weight;
            Weight2 = weight2;
            Tag = tag;
        }

        /// <summary>
        /// Copies another instance but with the given payout; Pattern is taken from that instance,
        /// so a copy points at the same pattern symbol as its source.
        /// </summary>
        internal SlotSymbolInstance(ISlotSymbolInstance pattern, int payout = 1) :
            base(pattern.ParentCollection, pattern.Name, pattern.Family)
        {
            _symbol = pattern.Pattern;
            Type = pattern.Type;
            Payout = payout;
            Priority = pattern.Priority;
            SubstituteList = pattern.SubstituteList;
            ReelIndex = pattern.ReelIndex;
            Index = pattern.Index;
            Weight = pattern.Weight;
            Weight2 = pattern.Weight2;
            Tag = pattern.Tag;
        }

        public ISlotSymbol Pattern { get { return _symbol; } }

        public int ReelIndex { get; protected set; }

        public int Index { get; protected set; }

        public SymbolTagId Tag { get; protected set; }

        public int Weight { get; private set; }

        public int Weight2 { get; private set; }

        /// <summary>
        /// Weight set 1 selects Weight2; any other index, including 0, selects Weight.
        /// </summary>
        public int GetWeight(int index) { return index == 1 ? Weight2 : Weight; }

        public bool Equals(ISlotSymbolInstance other)
        {
            // Payout is not compared here, so an instance and a copy made by the second
            // constructor with another payout agree on all these fields.
            return base.Equals(other) &&
                   this.ReelIndex == other.ReelIndex && this.Index == other.Index &&
                   this.Weight == other.Weight && this.Weight2 == other.Weight2 && this.Tag == other.Tag;
        }

        public override bool Equals(object obj) { return obj is ISlotSymbolInstance ? Equals(obj as ISlotSymbolInstance) : base.Equals(obj); }

        /// <summary>
        /// Hashing uses only the base symbol's hash, which stays consistent with Equals because
        /// equal instances must also be equal at the base level.
        /// </summary>
        public override int GetHashCode() { return base.GetHashCode(); }

        readonly ISlotSymbol _symbol;
    }
}
