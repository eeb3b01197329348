/*
 * Mutable record for one reel: its game objects, its symbol entries in a list, and its current
 * EReelPhase.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelriTra
{
    internal class ReelInfo
    {
        /// <summary>
        /// Only used with symmetric reels 
        /// </summary>
        public GameObject AxisReelGo { get; set; }

        public GameObject ReelGo { get; set; }
        public List<ReelSymbolInfo> ReelSymbols { get; set; }
        public EReelPhase ReelPhase { get; set; }
    }
}
