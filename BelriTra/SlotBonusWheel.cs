/*
 * Wraps a fixed array of wheel symbol instances as a read-only, indexable, enumerable collection.
 * The array passed to the constructor is kept by reference, so every member reads it directly, and
 * NumberOfStops and Count both report its length. Weights and Weights2 build fresh arrays on each
 * read, index-aligned with the stops, and ToString lists each stop's payout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PrineFen.Foundation;

namespace BelriTra
{
    internal class SlotBonusWheel : ISlotBonusWheel
    {
        #region Constructors and Destructors

        /// <summary>
        /// Only null is rejected. An empty array is accepted, which makes IsEmpty true and both
        /// weight arrays empty.
        /// </summary>
        public SlotBonusWheel(ISlotWheelSymbolInstance[] symbols)
        {
            if (symbols == null) throw new ArgumentNullException("symbols");

            _symbols = symbols;
        }

        #endregion

        #region Public Properties

        public int NumberOfStops
        {
            get
            {
                return _symbols.Length;
            }
        }

        /// <summary>
        /// A new array is returned on each read, so callers may alter it without affecting the
        /// symbols; position i holds the weight of stop i.
        /// </summary>
        public int[] Weights
        {
            get
            {
                var weights = new int[_symbols.Length];
                for (int i = 0; i < weights.Length; i++)
                {
                    weights[i] = _symbols[i].Weight;
                }
                return weights;
            }
        }
        
        public int[] Weights2
        {
            get
            {
                var weights = new int[_symbols.Length];
                for (int i = 0; i < weights.Length; i++)
                {
                    weights[i] = _symbols[i].Weight2;
                }
                return weights;
            }
        }
        #endregion

        #region IReadOnlyCollection<ISlotWheelSymbolInstance> Members

        public ISlotWheelSymbolInstance this[int index]
        {
            get
            {
                return _symbols[index];
            }
        }

        public bool IsEmpty
        {
            get
            {
                return (_symbols.Length == 0);
            }
        }

        public int Count
        {
            get
            {
                return _symbols.Length;
            }
        }

        /// <summary>
        /// Compares with == on the interface type, which is reference equality, so an equal but
        /// distinct instance is not found.
        /// </summary>
        public bool Contains(ISlotWheelSymbolInstance item)
        {
            return Array.Exists(_symbols, symbol =>
            {
                return symbol == item;
            });
        }

        /// <summary>
        /// Shallow copy: the returned array is new, but its elements are the same symbol instances.
        /// </summary>
        public ISlotWheelSymbolInstance[] ToArray()
        {
            return _symbols.Clone() as ISlotWheelSymbolInstance[];
        }
        
        #endregion

        #region IEnumerable Members

        public IEnumerator<ISlotWheelSymbolInstance> GetEnumerator()
        {
            return ((IEnumerable<ISlotWheelSymbolInstance>)_symbols).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _symbols.GetEnumerator();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// With payouts 10, 20 and 50 this yields {BonusWheel: 10|20|50}; an empty wheel yields
        /// {BonusWheel: }.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("{BonusWheel: ");
            for (int i = 0; i < _symbols.Length; i++)
            {
                if (i != 0)
                {
                    sb.Append('|');
                }
                sb.Append(_symbols[i].Payout);
            }
            sb.Append('}');
            return sb.ToString();
        }
        #endregion

        #region Private Members

        private readonly ISlotWheelSymbolInstance[] _symbols;

        #endregion
    }
}
