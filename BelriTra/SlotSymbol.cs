/*
 * Models a slot symbol with a name, a family, a payout and an optional substitute list, and works
 * out whether it can stand in for another symbol or for a pattern string. Each Substitute overload
 * returns a payout multiplier. A direct match gives the symbol's own payout, or 1 when it is wild.
 * A match through the substitute list gives the payout, and no match gives 0. String patterns are
 * checked against the substitute list only when a parent collection is set. Equality and hashing
 * use only the name.
 */
using System;

namespace BelriTra
{
	// ReSharper disable InconsistentNaming

	internal class SlotSymbol : ISlotSymbol, IEquatable<ISlotSymbol>
	{
	    private readonly IReadOnlySymbolCollection _symbols; // reference to the global-level symbol collection
	    private readonly string _name;
	    private readonly string _family;
	    private SymbolTypeId _type;
		/// <summary>
		/// Starts at 1, so a symbol pays as a plain multiplier unless changed; the setter clamps
		/// negative values to 0.
		/// </summary>
		private int _payout = 1;
		private int _priority;
	    private string[] _substituteList;

		public const string BlankName = "BLANK";
		public const string AnyName = "*";

		/// <summary>
		/// The shared blank has no parent collection and an empty family, so a string pattern can
		/// match it only by its name or by "*".
		/// </summary>
		private static ISlotSymbol _blank = new SlotSymbol(null, BlankName, string.Empty);
		public static ISlotSymbol Blank { get { return _blank; } }

	    public SlotSymbol(IReadOnlySymbolCollection symbols, string name, string family)
	    {
	        if (name == null)
	        {
	            throw new ArgumentNullException("name");
	        }
	        if (name.Length == 0)
	        {
	            throw new ArgumentException("Symbol name cannot be an empty string", "name");
	        }
            if (family == null)
	        {
	            throw new ArgumentNullException("family");
	        }

	        _symbols = symbols;
	        _name = name;
            _family = family;
        }

	    public IReadOnlySymbolCollection ParentCollection {
            get { return _symbols; }
        }

        public string Name
        {
            get { return _name; }
        }

        public string Family
        {
            get { return _family; }
        }

        public SymbolTypeId Type
		{
			get { return _type; }
			set { _type = value; }
		}

		public int Payout
		{
			get { return _payout; }
			set
			{
				if(value < 0)
				{
					_payout = 0;
					return;
				}
				_payout = value;
			}
		}

		public int Priority
		{
			get { return _priority; }
			set { _priority = value; }
		}

		public string[] SubstituteList
		{
			get { return _substituteList; }
			set { _substituteList = value; }
		}

	    public bool IsBlank
	    {
            get { return _name == BlankName; }
	    }

		public bool IsWild
		{
			// Any non-null list makes the symbol wild, even an empty one that can match nothing.
			get { return _substituteList != null; }
		}

		public bool IsBonus
		{
            get { return _type == SymbolTypeId.Bonus; }
		}

	    // returns payout multiplier if substitution is OK, otherwise 0
		public int Substitute(string pattern, out bool exactMatch)
		{
            if (!string.IsNullOrEmpty(pattern))
            {
                if (IsExactMatch(this, pattern))
                {
                    exactMatch = true;
                    // A wild symbol matching itself pays multiplier 1 rather than its own payout.
                    return (_substituteList != null)? 1: _payout;
                }

                if (_symbols != null && _substituteList != null)
                {
                    // If the pattern names a known symbol, the list is matched against that
                    // symbol's name and family; otherwise the raw pattern must equal a list entry
                    // literally.
                    ISlotSymbol symbol = _symbols.GetSymbol(pattern);
                    if (symbol != null)
                    {
                        if (IsMatch(_substituteList, symbol))
                        {
                            exactMatch = false;
                            return _payout;
                        }

                    }
                    else if (IsMatch(_substituteList, pattern))
                    {
                        exactMatch = false;
                        return _payout;
                    }
                }
            }

		    exactMatch = false;
		    return 0;
		}

	    public int Substitute(ISlotSymbol symbol)
		{
			if(symbol != null)
			{
			    // Only names are compared here, so unlike the string overload, "*" and family
			    // matches do not count for the direct case.
			    if(symbol.Name == _name)
			    {
			        return (_substituteList != null)? 1: _payout;
			    }

				if(_substituteList != null && IsMatch(_substituteList, symbol))
				{
					return _payout;
				}
			}

			return 0;
		}

		public bool CanSubstituteFor(ISlotSymbol symbol)
		{
			// A symbol whose payout was clamped to 0 reports that it cannot substitute even when
			// it matches.
			return Substitute(symbol) > 0;
		}

		public bool CanSubstituteFor(string pattern)
		{
            bool exactMatch;
            return Substitute(pattern, out exactMatch) > 0;
		}

		public bool Equals(ISlotSymbol other)
		{
			return other != null && _name == other.Name;
		}

		public override bool Equals(object obj)
		{
            return Equals(obj as ISlotSymbol);
        }

        public override int GetHashCode()
		{
            // Hashing by name keeps this consistent with Equals, which compares names only.
            return _name.GetHashCode();
        }

        public override string ToString()
		{
            return string.IsNullOrEmpty(_family) ? string.Format("{{{0}}}", _name) : string.Format("{{{0} ({1})}}", _name, _family);
        }

        private static bool IsExactMatch(ISlotSymbol symbol, string pattern)
        {
            if (string.IsNullOrEmpty(pattern)) return false;                    // no pattern, nothing to match

            if (pattern == AnyName) return true;                       // wild match;
            if (symbol.Name.Equals(pattern)) return true;           // symbol name match

            // Family matching is a substring test: for example, pattern "FR" matches family
            // "FRUIT".
            return symbol.Family.IndexOf(pattern) >= 0; // symbol family match (which might be empty string)
        }

        private static bool IsMatch(string[] substituteList, ISlotSymbol symbol)
        {
            foreach (string pattern in substituteList)
            {
                if (IsExactMatch(symbol, pattern)) return true;
            }

            return false;
        }

        /// <summary>
        /// Compares entries by plain string equality, with no "*" or family handling.
        /// </summary>
        private static bool IsMatch(string[] substituteList, string pattern)
        {
            foreach (string s in substituteList)
            {
                if (s == pattern) return true;
            }

            return false;
        }
	}
}
