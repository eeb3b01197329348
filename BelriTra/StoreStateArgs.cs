using PrineFen.Foundation;

namespace BelriTra
{
    /// <summary>
    /// Store state argumens.
    /// </summary>
    public class StoreStateArgs : StateArgs
    {
        /// <summary>
        /// Initializes a new instance of the StoreStateArgs class.
        /// </summary>
        public StoreStateArgs()
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether to hourly bonus collect dialog must open.
        /// </summary>
        /// <value>
        /// True if to hourly bonus collect dialog must open; otherwise, false.
        /// </value>
        public bool IsOpenHourlyBonusCollectDialog { get; set; }
    }
}
