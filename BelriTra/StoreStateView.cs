using PrineFen.Foundation;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BelriTra
{
    /// <summary>
    /// BelriTra: Store State view.
    /// </summary>
    public sealed class StoreStateView : RalteroStateView
    {
        /// <summary>
        /// Hourly bonus object.
        /// </summary>
        [SerializeField]
        private HourlyBonusBehaviour _hourlyBonus;

        /// <summary>
        /// 'SALE MODE' label.
        /// </summary>
        [SerializeField]
        private GameObject _saleModeLabel;

        /// <summary>
        /// Store item.
        /// </summary>
        [SerializeField]
        private StoreItemBehaviour[] _items;

        /// <summary>
        /// Products panel.
        /// </summary>
        [SerializeField]
        private GameObject _productsPanel;

        /// <summary>
        /// Store close button.
        /// </summary>
        [SerializeField]
        private Button _closeButton;

        /// <summary>
        /// Balance label.
        /// </summary>
        [SerializeField]
        private Text _balance;

        /// <summary>
        /// Coin Collect Bonus Animation.
        /// </summary>
        [SerializeField]
        private GameObject _coinAnimationRoot;

        /// <summary>
        /// Event UI parent.
        /// </summary>
        [SerializeField]
        private Transform _eventUi;

        /// <summary>
        /// Event UI background parent.
        /// </summary>
        [SerializeField]
        private Transform _eventUiBg;
        
        /// <summary>
        /// Coin Collect Bonus Sound.
        /// </summary>
        [SerializeField]
        private AudioClip _soundCollectBonus;

        /// <summary>
        /// Coin Collect Bonus Termanate Sound.
        /// </summary>
        [SerializeField]
        private AudioClip _soundCollectBonusTerminate;

        /// <summary>
        /// Coins.
        /// </summary>
        private GameObject[] _coins;

        /// <summary>
        /// Close store action.
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// buy product action.
        /// </summary>
        public event EventHandler BuyProductPressed;

        /// <summary>
        /// Gets a reference to the HourlyBonus object.
        /// </summary>
        /// <value>
        /// HourlyBonusBehaviour instance.
        /// </value>
        public HourlyBonusBehaviour HourlyBonus
        {
            get
            {
                return _hourlyBonus;
            }
        }

        /// <summary>
        /// Gets a reference to the balance label.
        /// </summary>
        /// <value>
        /// Text instance.
        /// </value>
        public Text Balance
        {
            get
            {
                return _balance;
            }
        }

        /// <summary>
        /// Gets a reference to the coin animation root.
        /// </summary>
        /// <value>
        /// GameObject instance.
        /// </value>
        public GameObject CoinAnimationRoot
        {
            get
            {
                return _coinAnimationRoot;
            }
        }

        /// <summary>
        /// Initializes the products panel.
        /// </summary>
        /// <param name="store">IStoreInfo instance.</param>
        public void Initialize(IStoreInfo store)
        {
            // Products are shown only after the purchase manager is initialized; this is the only
            // place that turns the panel on.
            _productsPanel.SetActive(true);
            _saleModeLabel.SetActive(store.IsSale);

            int i = 0;
            // Items with ShowInStore false are skipped without taking up a slot, and items beyond
            // the number of slots are dropped.
            foreach (IStoreItem storeItem in store)
            {
                if (i < _items.Length && storeItem.ShowInStore)
                {
                    // The same store-wide bonus percent goes to every slot.
                    _items[i].SetBonusPercent(store.PercentOfBonuses);
                    _items[i].SetBaseCredits(storeItem.BaseCredits);
                    _items[i].SetTotalCredits(storeItem.TotalCredits);
                    _items[i].SetTag(storeItem.Tag);
                    _items[i].ProductId = storeItem.ProductId;
                    _items[i].SetPrice(storeItem.PriceTag);
                    ++i;
                }
            }

            // Slots left without a product are hidden, for example 6 slots with 4 shown items hide
            // slots 4 and 5.
            for (int n = i; n < _items.Length; ++n)
            {
                _items[n].gameObject.SetActive(false);
            }

            ILobbyResources lobbyResources = GameRoot.Tools.LobbyResources;
            GameObject eventUI = lobbyResources.GetEventGraphics(EventGraphicsId.StoreIcon);
            if (eventUI != null)
            {
                eventUI.transform.SetParent(_eventUi, false);
            }

            // The background graphic is parented to _eventUiBg.
            eventUI = lobbyResources.GetEventGraphics(EventGraphicsId.StoreIconBg);
            if (eventUI != null)
            {
                eventUI.transform.SetParent(_eventUiBg, false);
            }
        }

        /// <summary>
        /// Called when user press buy button.
        /// </summary>
        /// <param name="id">Position in list + 1.</param>
        public void OnBuyPressed(int id)
        {
            // With no listener, which happens before products are loaded, the press is ignored and
            // no click sound plays.
            if (BuyProductPressed != null)
            {
                GameRoot.Tools.PlayButtonClickSound();
                // Button ids count from 1, so id 1 maps to _items[0]; an id of 0 or above the slot
                // count throws.
                BuyProductPressed(this, new DataEventArgs<string>(_items[id - 1].ProductId));
            }
        }

        /// <summary>
        /// Called when Close button is pressed.
        /// </summary>
        public void OnClosePressed()
        {
            GameRoot.Tools.PlayButtonClickSound();
            // Disabled before Closed is raised so that a second tap cannot request another close
            // while the close is deferred.
            _closeButton.interactable = false;

            if (Closed != null)
            {
                Closed(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Collect bonus action.
        /// </summary>
        /// <returns>Iterator.</returns>
        public IEnumerator CollectBonus()
        {
            if (_coinAnimationRoot != null)
            {
                _coinAnimationRoot.gameObject.SetActive(true);
                AudioSource audio = _coinAnimationRoot.GetComponent<AudioSource>();
                if (audio != null)
                {
                    audio.loop = true;
                    audio.clip = _soundCollectBonus;
                    AppTools.AudioManager.PlaySound(audio);
                }

                ParticleSystem particles = _coinAnimationRoot.GetComponent<ParticleSystem>();
                ParticleSystem.MainModule mainSettings = particles.main;
                // Waits one particle system duration; the looping collect sound keeps playing
                // until then.
                yield return new WaitForSeconds(mainSettings.duration);

                if (audio != null)
                {
                    audio.loop = false;
                    audio.clip = _soundCollectBonusTerminate;
                    AppTools.AudioManager.PlaySound(audio);
                    // Waits for the full terminate clip so the view does not exit partway through
                    // the sound.
                    yield return new WaitForSeconds(audio.clip.length);
                }

                // The view exits only when a coin animation root is set; without one the coroutine
                // ends and the store stays open.
                Exit();
            }
        }
    }
}
