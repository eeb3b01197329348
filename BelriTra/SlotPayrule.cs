/*
 * Serves as the base for pay rules: each instance takes its Id from the owning paytable's NextId
 * when built, and carries display and evaluation settings. GetWins and GetWinSymbols first check
 * ProcessInWinCalculator, which combines Enabled with the tag. Only then do they call the
 * subclass's GetWinsInternal; otherwise they return empty arrays.
 */
using System.Collections.Generic;

namespace BelriTra
{
    internal abstract class SlotPayrule : ISlotPayCalculator, ISlotPayrule
    {
        protected SlotPayrule(SlotPaytable paytable, SlotPayruleTypeId type)
        {
            Paytable = paytable;
            // Reading NextId here means the paytable argument must not be null, and the rule's Id
            // is fixed from this point on.
            Id = paytable.NextId;
            _type = type;
        }

        public int Id { get; }

        public string Name
        {
            get
            {
                return _name;
            }
            // A null assignment is stored as an empty string, so Name never returns null.
            set
            {
                if (value == null)
                {
                    _name = string.Empty;
                }
                else
                {
                    _name = value;
                }
            }
        }

        public virtual bool IsAnticipationTrigger
        {
            get
            {
                return false;
            }
        }

        public SlotPayruleTypeId Type
        {
            get
            {
                return _type;
            }
        }

        public SlotPayruleTagId Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
            }
        }

        public SlotPayruleEvalModeId EvalMode
        {
            get;
            set;
        }

        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
            }
        }

        /// <summary>
        /// Example: an enabled rule tagged PaytableOnly gives false here while ShowInPaytable is
        /// still true, so it is listed but never paid.
        /// </summary>
        public bool ProcessInWinCalculator
        {
            get
            {
                return _enabled && (_tag != SlotPayruleTagId.PaytableOnly);
            }
        }

        public bool ShowInPaytable
        {
            get
            {
                return _enabled && (_tag != SlotPayruleTagId.HideInPaytable);
            }
        }

        public string[] SymbolPattern
        {
            get;
            set;
        }
        
        public int Payout
        {
            get;
            set;
        }

        public int BetLevel
        {
            get;
            set;
        }

        public int Rank
        {
            get;
            set;
        }
        
        public string Text
        {
            get;
            set;
        }

        /// <summary>
        /// A rule excluded from win calculation yields an empty array rather than null; otherwise
        /// the subclass result is passed through unchanged, null included.
        /// </summary>
        public ISlotWinInfo[] GetWins(ISlotSpinContext context, int reelsCount)
        {
            if (ProcessInWinCalculator)
            {
                return GetWinsInternal(context, reelsCount);
            }
            return new ISlotWinInfo[0];
        }

        /// <summary>
        /// Collects the distinct symbol instances across all wins, keeping first-seen order, so a
        /// symbol shared by two winning lines appears once. List.Contains makes this quadratic in
        /// the number of symbols, and a null result from GetWinsInternal yields an empty array.
        /// </summary>
        public ISlotSymbolInstance[] GetWinSymbols(ISlotSpinContext context, int reelsCount)
        {
            if (ProcessInWinCalculator)
            {
                var wins = GetWinsInternal(context, reelsCount);
                if (wins != null)
                {
                    var symbols = new List<ISlotSymbolInstance>();
                    foreach (var winInfo in wins)
                    {
                        foreach(var symbol in winInfo.WinSymbols)
                        {
                            if (!symbols.Contains(symbol))
                            {
                                symbols.Add(symbol);
                            }
                        }
                    }
                    return symbols.ToArray();
                }
            }
            return new ISlotSymbolInstance[0];
        }

        /// <summary>
        /// Double braces escape to literal braces, so a rule named Cherry prints as {Cherry}.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{{{0}}}", Name);
        }

        protected SlotPaytable Paytable { get; }

        protected abstract ISlotWinInfo[] GetWinsInternal(ISlotSpinContext context, int reelsCount);
        public abstract bool IsLineWin { get; }
        public abstract bool IsScatterWin { get; }

        private SlotPayruleTypeId _type;
        private SlotPayruleTagId _tag;
        private string _name = string.Empty;
        private bool _enabled = true;
    }
}
