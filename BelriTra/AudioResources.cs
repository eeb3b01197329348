/*
 * Holds three button sound clips assigned through Unity serialization and exposes them read-only;
 * the generic, on and off properties each return the field set in the inspector.
 */
using UnityEngine;

namespace BelriTra 
{
    [System.Serializable]
    internal class AudioResources
    {
        [SerializeField] private AudioClip _buttonClickSound;
        [SerializeField] private AudioClip _buttonOnClickSound;
        [SerializeField] private AudioClip _buttonOffClickSound;

        public AudioClip ButtonClickSound
        {
            get { return _buttonClickSound; }
        }

        public AudioClip ButtonOnSound
        {
            get { return _buttonOnClickSound; }
        }

        public AudioClip ButtonOffSound
        {
            get { return _buttonOffClickSound; }
        }
    }
}
