using System;
using UnityEngine;
using UnityEngine.UI;

namespace BelriTra
{
    /// <summary>
    /// Debug console of a slot: takes the reel stops for the next spins as typed text, one number
    /// per reel (e.g. "3 10 0 7 21"), and reports them with DebugStateChanged. Empty text, or text
    /// that does not give one number per reel, clears them so that the spins are random again.
    /// </summary>
    public sealed class DebugConsoleBehaviour : MonoBehaviour
    {
        [SerializeField]
        private Text _stops;

        private ISlotConfig _config;

        public event EventHandler<DebugConsoleEventArgs> DebugStateChanged;

        public void Initialize(ISlotConfig config)
        {
            _config = config;
            ShowStops(null);
        }

        /// <summary>
        /// Called when the stops text has been entered. Each stop wraps around its reel strip.
        /// </summary>
        public void OnStopsEntered(string text)
        {
            int[] stops = null;
            string[] parts = (text ?? string.Empty).Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == _config.NumberOfReels)
            {
                stops = new int[parts.Length];
                for (int i = 0; i < parts.Length; ++i)
                {
                    int stop;
                    if (!int.TryParse(parts[i], out stop))
                    {
                        stops = null;
                        break;
                    }
                    int length = _config.Reels[i].NumberOfStops;
                    stops[i] = ((stop % length) + length) % length;
                }
            }

            ShowStops(stops);
            if (DebugStateChanged != null)
            {
                DebugStateChanged(this, new DebugConsoleEventArgs(stops));
            }
        }

        private void ShowStops(int[] stops)
        {
            if (_stops != null)
            {
                _stops.text = stops != null ? string.Join(" ", Array.ConvertAll(stops, s => s.ToString())) : "random";
            }
        }
    }
}
