/*
 * Stop deactivates the attached GameObject, hiding it and its children and halting their updates.
 */
using UnityEngine;

namespace BelriTra
{
    public class PlayAnimationBehaviour : MonoBehaviour
    {
        public void Stop()
        {
            gameObject.SetActive(false);
        }
    }
}
