/*
 * Exposes a bonus day tile's multiplier sprite, day label and shine image, so code building the
 * tiles can set them without walking the prefab hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BelriTra
{
    public class PrefabBonusStructure : MonoBehaviour
    {
        [SerializeField] private Image _multiplier;

        [SerializeField] private Text _day;

        [SerializeField] private Image _shine;

        public PrefabBonusStructure() {}

        public Sprite Multiplier
        {
            get { return _multiplier.sprite; }
            set { _multiplier.sprite = value; }
        }

        public string Day
        {
            get{ return _day.text; }
            set { _day.text = value; }
        }

        public Image Shine
        {
            get { return _shine; }
            set { _shine = value; }
        }
    }
}
