/*
 * Mutable record for one symbol on a reel, pairing its game object and UI Image with data that
 * identifies and ranks it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BelriTra
{
    internal class ReelSymbolInfo
    {
        public GameObject ImageGo { get; set; }
        public Image Image { get; set; }
        public int Index { get; set; }
        public bool IsBlank { get; set; }
        public string Name { get; set; }
        public int Priority { get; set; }
    }
}
