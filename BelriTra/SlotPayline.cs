/*
 * Represents one payline as an id plus a row array, and passes symbol lookups and name building to
 * the spin outcome along with that array. ReadPaylines creates instances through
 * SlotPaylineCollection.Add with a one-based id.
 */
using System;
using System.Text;

namespace BelriTra
{
    internal class SlotPayline : ISlotPayline
    {
        private readonly ISlotReel[] _reels;
        private readonly int _id;
        private readonly int[] _rows;

        public SlotPayline(int id, int[] rows, ISlotReel[] reels)
        {
            _id = id;
            _rows = rows;
            _reels = reels;
        }

        public int Id { get { return _id; } }
        public int[] Rows { get { return _rows; } }

        public ISlotSymbolInstance[] GetSymbols(ISlotSpinOutcome outcome, int count)
        {
            if (outcome == null) throw new ArgumentNullException("outcome");
            return outcome.GetSymbols(_rows, count);
        }

        public string GetOutcomeName(ISlotSpinOutcome outcome)
        {
            if (outcome == null) throw new ArgumentNullException("outcome");
            return outcome.GetSymbolNames(_rows);
        }

        /// <summary>
        /// The hash is the id alone, so paylines with the same id hash alike whatever their rows.
        /// </summary>
        public override int GetHashCode()
        {
            return _id;
        }

        /// <summary>
        /// Joins the rows with dashes, so rows [1, 0, 2] print as {1-0-2}; a null array falls back
        /// to the type name.
        /// </summary>
        public override string ToString()
        {
            if (_rows != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append('{');
                for (int i = 0; i < _rows.Length; i++)
                {
                    if (i != 0) sb.Append('-');
                    sb.Append(_rows[i]);
                }
                sb.Append('}');
                return sb.ToString();
            }
            return base.ToString();
        }
    }
}
