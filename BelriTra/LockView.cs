using UnityEngine;
using UnityEngine.UI;

namespace BelriTra
{
    /// <summary>
    /// Lock overlay of a lobby cabinet; Level shows the player level that unlocks the game (it may
    /// be unset on a lock without a level label).
    /// </summary>
    public sealed class LockView : MonoBehaviour
    {
        public Text Level;
    }
}
