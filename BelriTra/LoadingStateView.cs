using UnityEngine;
using UnityEngine.UI;

namespace BelriTra
{
    /// <summary>
    /// Splash screen view: shows how far the loading has come.
    /// </summary>
    public class LoadingStateView : RalteroStateView
    {
        [SerializeField]
        private Text _progress;

        /// <summary>
        /// Shows the progress (0..1) in whole percent, e.g. 0.75 as "75%".
        /// </summary>
        public void SetProgress(float progress)
        {
            _progress.text = string.Format("{0}%", Mathf.FloorToInt(progress * 100));
        }
    }
}
