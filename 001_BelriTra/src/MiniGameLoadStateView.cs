using UnityEngine;
using UnityEngine.UI;

namespace BelriTra
{
    /// <summary>
    /// Slot loading screen view: shows how far the slot's download has come.
    /// </summary>
    public sealed class MiniGameLoadStateView : RalteroStateView
    {
        [SerializeField]
        private Text _progress;

        /// <summary>
        /// Shows the progress (0..1) in whole percent, e.g. 0.5 as "50%".
        /// </summary>
        public void SetProgress(float progress)
        {
            _progress.text = string.Format("{0}%", Mathf.FloorToInt(progress * 100));
        }
    }
}
