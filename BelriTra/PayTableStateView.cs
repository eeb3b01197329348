/*
 * Fills a single UI text from the payrules given to Initialize, and leaves the view through the
 * base Exit on close.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace BelriTra
{
    /// <summary>
    /// Pay table view: one line per shown payrule, its symbols and payout.
    /// </summary>
    public sealed class PayTableStateView : RalteroStateView
    {
        [SerializeField]
        private Text _payrules;

        public void Initialize(ISlotPayrule[] payrules)
        {
            StringBuilder sb = new StringBuilder();
            foreach (ISlotPayrule rule in payrules)
            {
                sb.AppendFormat("{0}: {1}\n", string.Join(" ", rule.SymbolPattern), rule.Payout);
            }
            // TrimEnd drops the newline after the last rule, so rules A A A paying 50 and B B
            // paying 10 give the lines "A A A: 50" and "B B: 10".
            _payrules.text = sb.ToString().TrimEnd();
        }

        public void OnClose()
        {
            GameRoot.Tools.PlayButtonClickSound();
            Exit();
        }
    }
}
