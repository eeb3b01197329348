/*
 * Models one reel strip: an array of symbol instances plus the number of visible rows and the row
 * that a stop index lands on. GetSymbolIndexForRow and GetRawSymbolIndex turn a stop index into
 * strip positions by shifting it and wrapping around the strip's ends. GetNudgedIndex moves a stop
 * one place toward a neighbour tagged to nudge. Weight arrays for the strip and for the variable
 * multipliers are built on demand, aligned by index with their source arrays, and the collection
 * members read the stored symbol array directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PrineFen.Foundation;

namespace BelriTra
{
    internal class SlotReel : ISlotReel
    {
        #region Constructors and Destructors

        /// <summary>
        /// symbols and color must be non-null; both arrays, and variableMultipliers, are stored as
        /// given rather than copied.
        /// </summary>
        internal SlotReel(int id, int numberOfRows, int stopRow, ISlotSymbolInstance[] symbols, ISlotVariableWildInfo[] variableMultipliers, byte[] color)
        {
            if (symbols == null) throw new ArgumentNullException("symbols");

            if (color == null) throw new ArgumentNullException("color");

            _id = id;
            _numberOfRows = numberOfRows;
            _stopRow = stopRow;
            _symbols = symbols;
            _color = color;
            _variableMultipliers = variableMultipliers;
        }
        #endregion

        #region Public Properties
        public int Index
        {
            get
            {
                return _id;
            }
        }

        public int NumberOfRows
        {
            get
            {
                return _numberOfRows;
            }
        }

        public int NumberOfStops
        {
            get
            {
                return _symbols.Length;
            }
        }

        /// <summary>
        /// Position i holds the weight of strip position i; a new array is built on each read.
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

        /// <summary>
        /// The row at which the stop index itself is shown; every row mapping below is an offset
        /// from it.
        /// </summary>
        public int StopRow
        {
            get
            {
                return _stopRow;
            }
        }
        
        public byte[] Color
        {
            get
            {
                return _color;
            }
        }

        public ISlotVariableWildInfo[] VariableMultipliers
        {
            get
            {
                return _variableMultipliers;
            }
        }

        /// <summary>
        /// Reads each variable-multiplier entry's Weight into a new array, index-aligned with
        /// VariableMultipliers.
        /// </summary>
        public int[] VariableMultiplierWeights
        {
            get
            {
                var weights = new int[_variableMultipliers.Length];
                for (int i = 0; i < weights.Length; i++)
                {
                    weights[i] = _variableMultipliers[i].Weight;
                }
                return weights;
            }
        }

        public int[] VariableMultiplierWeights2
        {
            get
            {
                var weights = new int[_variableMultipliers.Length];
                for (int i = 0; i < weights.Length; i++)
                {
                    weights[i] = _variableMultipliers[i].Weight2;
                }
                return weights;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The neighbours wrap around the strip, so with 10 stops index 0 checks 9 above and 1
        /// below. A NudgeDown symbol above takes priority over a NudgeUp symbol below, the move is
        /// one step only, and with no tagged neighbour the index comes back unchanged.
        /// </summary>
        public int GetNudgedIndex(int symbolIndex)
        {
            if (symbolIndex < 0 || symbolIndex >= _symbols.Length)
            {
                throw new IndexOutOfRangeException("Invalid symbol index");
            }

            int upIndex = symbolIndex - 1;
            int downIndex = symbolIndex + 1;

            if (upIndex < 0)
            {
                upIndex = (_symbols.Length - 1);
            }

            if (downIndex == _symbols.Length)
            {
                downIndex = 0;
            }

            if (_symbols[upIndex].Tag == SymbolTagId.NudgeDown)
            {
                symbolIndex = upIndex;
            }
            else if (_symbols[downIndex].Tag == SymbolTagId.NudgeUp)
            {
                symbolIndex = downIndex;
            }

            return symbolIndex;
        }
       
        public ISlotSymbolInstance GetSymbolForRow(int rowIndex, int symbolIndex)
        {
            return _symbols[GetSymbolIndexForRow(rowIndex, symbolIndex)];
        }

        /// <summary>
        /// Shifts the stop index by the row's distance from the stop row, then wraps. Example with
        /// 20 stops and stopRow 1: row 2 at index 19 gives 20, which wraps to 0; row 0 at index 0
        /// gives -1, which wraps to 19. The single addition on the negative side wraps only while
        /// the shift is no larger than the strip length.
        /// </summary>
        public int GetSymbolIndexForRow(int rowIndex, int symbolIndex)
        {
            if (symbolIndex < 0 || symbolIndex >= _symbols.Length)
            {
                throw new IndexOutOfRangeException("Invalid symbol index");
            }

            int otherIndex = symbolIndex + (rowIndex - _stopRow);

            if (otherIndex > _symbols.Length - 1)
            {
                otherIndex = otherIndex % _symbols.Length;
            }
            else if (otherIndex < 0)
            {
                otherIndex = _symbols.Length + otherIndex; // if 'otherIndex' is negative value i.e. -1, then _symbols.Length + otherIndex
            }
            return otherIndex;
        }

        public int GetRawSymbolIndex(int symbolIndex)
        {
            if (symbolIndex < 0 || symbolIndex >= _symbols.Length)
            {
                throw new IndexOutOfRangeException("Invalid symbol index");
            }

            // Integer division picks the middle row: 3 rows give 1, and 4 rows give 2.
            var middleRow = _numberOfRows / 2;
            // Moves the index by the gap between the middle row and the stop row, in the opposite
            // direction from GetSymbolIndexForRow. With 3 rows and stopRow 0, index 5 gives 4 and
            // index 0 wraps to the last stop.
            int otherIndex = symbolIndex - (middleRow - _stopRow);

            if (otherIndex > _symbols.Length - 1)
            {
                otherIndex = otherIndex % _symbols.Length;
            }
            else if (otherIndex < 0)
            {
                otherIndex = _symbols.Length + otherIndex; // if 'otherIndex' is negative value i.e. -1, then _symbols.Length + otherIndex
            }
            return otherIndex;
        }

        #endregion

        #region IReadOnlyCollection<ISlotSymbolInstance> Members

        public ISlotSymbolInstance this[int index]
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
        /// Uses reference equality through == on the interface type.
        /// </summary>
        public bool Contains(ISlotSymbolInstance item)
        {
            return Array.Exists(_symbols, symbol =>
            {
                return symbol == item;
            });
        }

        public ISlotSymbolInstance[] ToArray()
        {
            return _symbols.Clone() as ISlotSymbolInstance[];
        }
        
        #endregion

        #region IEnumerable Members

        public IEnumerator<ISlotSymbolInstance> GetEnumerator()
        {
            return ((IEnumerable<ISlotSymbolInstance>)_symbols).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _symbols.GetEnumerator();
        }
        #endregion

        #region Other Overrides

        /// <summary>
        /// The hash is the reel id, while equality stays the default reference comparison.
        /// </summary>
        public override int GetHashCode()
        {
            return _id;
        }

        /// <summary>
        /// A reel with id 2 and symbols A, B, C prints as {Reel2: A|B|C}.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("{Reel");
            sb.Append(_id);
            sb.Append(": ");
            for (int i = 0; i < _symbols.Length; i++)
            {
                if (i != 0)
                {
                    sb.Append('|');
                }
                sb.Append(_symbols[i].Name);
            }
            sb.Append('}');
            return sb.ToString();
        }
        #endregion

        #region Private Members
        private readonly int _id;
        private readonly int _numberOfRows;
        private readonly int _stopRow;
        private readonly ISlotSymbolInstance[] _symbols;
        private readonly byte[] _color;
        private readonly ISlotVariableWildInfo[] _variableMultipliers;
        #endregion
    }
}
