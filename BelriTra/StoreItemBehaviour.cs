using UnityEngine;
using UnityEngine.UI;

namespace BelriTra
{
    /// <summary>
    /// One product slot of the store: shows its price, credits, bonus percent and tag; ProductId
    /// is the product bought when its buy button is pressed.
    /// </summary>
    public sealed class StoreItemBehaviour : MonoBehaviour
    {
        [SerializeField]
        private Text _price;

        [SerializeField]
        private Text _baseCredits;

        [SerializeField]
        private Text _totalCredits;

        [SerializeField]
        private Text _bonusPercent;

        [SerializeField]
        private Text _tag;

        public string ProductId { get; set; }

        public void SetPrice(string priceTag)
        {
            _price.text = priceTag;
        }

        public void SetBaseCredits(int credits)
        {
            _baseCredits.text = FormatCredits(credits);
        }

        public void SetTotalCredits(int credits)
        {
            _totalCredits.text = FormatCredits(credits);
        }

        /// <summary>
        /// The percent comes as a number of percent, e.g. 20 shows "20%".
        /// </summary>
        public void SetBonusPercent(float percent)
        {
            _bonusPercent.text = string.Format("{0}%", percent);
        }

        /// <summary>
        /// The tag label is shown only for a tag other than None.
        /// </summary>
        public void SetTag(StoreItemTagId tag)
        {
            _tag.gameObject.SetActive(tag != StoreItemTagId.None);
            _tag.text = tag.ToString();
        }

        private static string FormatCredits(int credits)
        {
            // Group separators become spaces, as in the balance labels.
            return string.Format("{0:n0}", credits).Replace(",", " ");
        }
    }
}
