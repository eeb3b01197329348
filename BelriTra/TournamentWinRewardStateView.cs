using PrineFen.Foundation.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BelriTra
{
    /// <summary>
    /// Class for TournamentWinRewardStateView, extends RalteroStateView
    /// handle animation for TournamentWinRewardState
    /// </summary>
    public sealed class TournamentWinRewardStateView : RalteroStateView
    {
        /// <summary>
        /// Congratulations message format
        /// </summary>
        private const string CongratulationsMessageFormat = "You won {0} coins for finishing in #{1} place";

        /// <summary>
        /// Balance
        /// </summary>
        [SerializeField]
        private Text _balance;

        /// <summary>
        /// Coin Collect Bonus Animation.
        /// </summary>
        [SerializeField]
        private Transform _coinAnimationRoot;

        /// <summary>
        /// Message
        /// </summary>
        [SerializeField]
        private Text _message;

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
        /// _isCollectAnimationPlay
        /// </summary>
        private bool _isCollectAnimationPlay;

        /// <summary>
        /// Event on Collect pressed.
        /// </summary>
        public event System.EventHandler CollectPressed;

        /// <summary>
        /// Gets a reference to the coin animation root.
        /// </summary>
        /// <value>
        /// Transform instance.
        /// </value>
        public Transform CoinAnimationRoot
        {
            get
            {
                return _coinAnimationRoot;
            }
        }

        /// <summary>
        /// Initialize.
        /// </summary>
        /// <param name="rank">Player result.</param>
        /// <param name="reward">Reward as credits amount.</param>
        /// <param name="gameUpperHudBalance">GameUpperHudBalance position.</param>
        public void Initialize(int rank, long reward, Transform gameUpperHudBalance = null)
        {
            if (_message != null)
            {
                // The reward is formatted without separators and the whole message is upper-cased,
                // for example "YOU WON 5000 COINS FOR FINISHING IN #2 PLACE".
                _message.text = string.Format(CongratulationsMessageFormat, reward, rank).ToUpper();
            }

            if (gameUpperHudBalance != null)
            {
                // Only the parent is moved, so the balance label stays in the same place relative
                // to its frame.
                _balance.transform.parent.position = gameUpperHudBalance.position;
            }
        }

        /// <summary>
        /// Called when press collect btn.
        /// </summary>
        public void OnCollect()
        {
            // The flag is never reset, so any further Collect press on this view is ignored.
            if (!_isCollectAnimationPlay)
            {
                _isCollectAnimationPlay = true;
                StartCoroutine(CollectBonus());
            }
        }

        /// <summary>
        /// Set player balance
        /// </summary>
        /// <param name="amount">The balance amount</param>
        /// <param name="timeRollUp">Animation time.</param>
        public void SetBalance(long amount, float timeRollUp)
        {
            // Assumes a RollupAnimationBehaviour is present under the balance label; if none is
            // found this throws.
            _balance.GetComponentInChildren<RollupAnimationBehaviour>().RollupTime = timeRollUp;
            _balance.text = string.Format("{0:n0}", amount).Replace(",", " ");
        }

        /// <summary>
        /// CollectBonus from TournamentWinRewardState
        /// </summary>
        /// <returns>Iterator.</returns>
        private IEnumerator CollectBonus()
        {
            // only when a listener is attached
            if (CollectPressed != null)
            {
                // fire action
                CollectPressed(this, System.EventArgs.Empty);

                // if animation gameObject not null
                if (_coinAnimationRoot != null)
                {
                    // show the GameObject animation 
                    _coinAnimationRoot.gameObject.SetActive(true);

                    AudioSource audio = _coinAnimationRoot.GetComponent<AudioSource>();
                    if (audio != null)
                    {
                        audio.loop = true;
                        audio.clip = _soundCollectBonus;
                        AppTools.AudioManager.PlaySound(audio);
                    }

                    // get the particles and wait the time until they finish
                    ParticleSystem particles = _coinAnimationRoot.GetComponent<ParticleSystem>();
                    ParticleSystem.MainModule mainSettings = particles.main;
                    // Waits for the duration set in the particle main module, not for the last
                    // particle to disappear.
                    yield return new WaitForSeconds(mainSettings.duration);

                    if (audio != null)
                    {
                        audio.loop = false;
                        audio.clip = _soundCollectBonusTerminate;
                        AppTools.AudioManager.PlaySound(audio);
                        // Waits for the whole terminate clip before Exit so the sound is not cut
                        // off.
                        yield return new WaitForSeconds(audio.clip.length);
                    }
                }

                // close the state
                Exit();
            }
        }
    }
}
