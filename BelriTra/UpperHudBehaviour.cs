/*
 * Drives the top bar: buttons whose presses play a click and are passed to the
 * IUpperHudEventHandler when one is set, plus the balance, level, XP progress and piggy bank
 * displays. Start fills these from the player and game config held by GameRoot. The balance is
 * written as text and animated by a RollupAnimationBehaviour child of its label. XP progress runs
 * in a coroutine that also fades a shine overlay in and out. Enabling and disabling go through a
 * lazily built snapshot of button states.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using BelriTra;

namespace BelriTra
{
    public class UpperHudBehaviour : HudElementBehaviour, IUpperHud
    {
        [SerializeField]
        private Button _buyButton;

        [SerializeField]
        private Button _collectBonusButton;

        [SerializeField]
        private Button _gearButton;

        [SerializeField]
        private Button _giftButton;

        [SerializeField]
        private Button _lobbyButton;

        [SerializeField]
        private Button _piggyButton;

        [SerializeField]
        private Button _loyaltyProgramButton;

        [SerializeField]
        private Image _appLogo;

        [SerializeField]
        private Text _level;

        [SerializeField]
        private Text _xp;

        [SerializeField]
        private Slider _progressXP;

        [SerializeField]
        private Text _creditBalance;

        [SerializeField]
        private Image _xpShine;

        [SerializeField]
        private GameObject _piggyAdd;

        [SerializeField]
        private GameObject _piggyFull;

        private IUpperHudEventHandler _eventHandler;

        private IGameConfig _gameConfig;

        private IPlayerInfo _player;

        /// <summary>
        /// Handle of the XP coroutine; once set it is never cleared, so every SetUserXp call after
        /// the first takes the timed branch.
        /// </summary>
        private IEnumerator _xpAnimation;

        private IEnumerator _xpShineCoroutine;

        /// <summary>
        /// -1 marks that no piggy balance has been set yet.
        /// </summary>
        private long _piggyBalance = -1;

        /// <summary>
        /// Each managed button mapped to its interactable state as recorded at the last disable.
        /// </summary>
        private Dictionary<Button, bool> _hudButtons = new Dictionary<Button, bool>();

        public void OnBuyPressed()
        {
            GameRoot.Tools.PlayButtonClickSound();
            if (_eventHandler != null)
            {
                _eventHandler.OnBuyPressed();
            }
        }

        public void OnGearPressed()
        {
            GameRoot.Tools.PlayButtonClickSound();
            if (_eventHandler != null)
            {
                _eventHandler.OnGearPressed();
            }
        }

        public void OnGiftPressed()
        {
            GameRoot.Tools.PlayButtonClickSound();
            if (_eventHandler != null)
            {
                _eventHandler.OnGiftPressed();
            }
        }

        public void OnLobbyPressed()
        {
            GameRoot.Tools.PlayButtonClickSound();
            if (_eventHandler != null)
            {
                _eventHandler.OnLobbyPressed();
            }
        }

        public void OnPiggyPressed()
        {
            GameRoot.Tools.PlayButtonClickSound();
            if (_eventHandler != null)
            {
                _eventHandler.OnPiggyBankPressed();
            }
        }

        public void OnLoyaltyProgramPressed()
        {
            GameRoot.Tools.PlayButtonClickSound();
            if (_eventHandler != null)
            {
                _eventHandler.OnLoyaltyProgramPressed();
            }
        }

        public override void SetState(HudStateId state)
        {
            // Disabled while a spin starts and while its result is shown, and enabled in every
            // other state.
            switch (state)
            {
                case HudStateId.SpinStart:
                    {
                        Enabled = false;
                        break;
                    }
                case HudStateId.ShowingResult:
                    {
                        Enabled = false;
                        break;
                    }
                default:
                    {
                        Enabled = true;
                        break;
                    }
            }
        }

        protected override void OnSetEnabled(bool enabled)
        {
            // Built on the first call from the child buttons active at that time; buttons that are
            // inactive then are never managed.
            if (_hudButtons.Count == 0)
            {
                var all = this.transform.GetComponentsInChildren<Button>();
                foreach (var item in all)
                {
                    _hudButtons[item] = item.interactable;
                }
            }

            var keys = new List<Button>(_hudButtons.Keys);
            foreach (var key in keys)
            {
                // Enabling turns on only buttons recorded as on; disabling records each current
                // state and then turns the button off.
                if (enabled && _hudButtons[key])
                {
                    key.interactable = enabled;
                }
                else if (!enabled)
                {
                    _hudButtons[key] = key.interactable;
                    key.interactable = enabled;
                }
            }
        }

        public IUpperHudEventHandler EventListener
        {
            get { return _eventHandler; }
            set { _eventHandler = value; }
        }

        public Button BuyButton
        {
            get { return _buyButton; }
        }

        public Button CollectBonusButton
        {
            get { return _collectBonusButton; }
        }

        public Button GearButton
        {
            get { return _gearButton; }
        }

        /// <summary>
        /// Whether the gear (settings) menu is open; its state sets it while it is on the stack.
        /// </summary>
        public bool GearMenuVisible { get; set; }

        public Button GiftButton
        {
            get { return _giftButton; }
        }

        public Button LobbyButton
        {
            get { return _lobbyButton; }
        }

        public Button PiggyBankButton
        {
            get { return _piggyButton; }
        }

        public Button LoyaltyProgramButton
        {
            get { return _loyaltyProgramButton; }
        }

        public Image AppLogo
        {
            get { return _appLogo; }
        }

        public int UserLevel
        {
            // int.Parse throws if the label does not hold a plain integer.
            get { return int.Parse(_level.text); }
            set { _level.text = value.ToString(); }
        }

        public float UserXp
        {
            get { return _progressXP.value; }
            set
            {
                // Only a change in the whole percent starts an animation: 0.421 and 0.428 both
                // floor to 42, so that change is ignored.
                if (Mathf.FloorToInt(_progressXP.value * 100) != Mathf.FloorToInt(value * 100))
                {
                    SetUserXp(value);
                }
            }
        }

        public long CreditsBalance
        {
            // Spaces are stripped from the grouped text before parsing with the current culture;
            // Parse throws on text it cannot read.
            get { return long.Parse(_creditBalance.text.Replace(" ", string.Empty), NumberStyles.Number); }
            // A rollup time of 0 with reset and intensity -1 shows the new balance at once and
            // without sound.
            set { SetBalance(value, 0, -1, true); }
        }

        public long PiggyBalance
        {
            get { return _piggyBalance; }
            set
            {
                // The first assignment only records the value; later changes also show the
                // _piggyAdd marker, which this class never hides.
                if (_piggyBalance != value)
                {
                    if (_piggyBalance >= 0)
                    {
                        _piggyAdd.SetActive(true);
                    }
                    _piggyBalance = value;
                }
            }
        }

        public void SyncContent(IReadOnlyPlayerInfo player)
        {
            CreditsBalance = player.Balance;
            UserLevel = player.Level;
            // Divides by the required XP of the passed player's level. A required XP of 0 gives
            // Infinity or NaN.
            UserXp = (float)player.Xp / _gameConfig.GetXpForLevel(player.Level);
        }

        public object SetUserXp(float xp)
        {
            // A target below the bar restarts it from 0, so it takes xp ×
            // LevelProgressAnimationTime; otherwise the time scales with the rise, so going from
            // 0.3 to 0.5 takes 0.2 × that time. The first call uses time 0, so the bar jumps
            // straight to the target.
            if (_xpAnimation != null)
            {
                StopCoroutine(_xpAnimation);
                float time = (_progressXP.value < xp) ? (xp - _progressXP.value) * GameConstants.LevelProgressAnimationTime : xp * GameConstants.LevelProgressAnimationTime;
                _xpAnimation = SetXpAnimation(xp, time);
            }
            else
            {
                _xpAnimation = SetXpAnimation(xp);
            }

            // Returns the Coroutine so a caller can yield on the animation.
            return StartCoroutine(_xpAnimation);
        }

        public void SetBalance(long balance, float rollupTime, int intensityLevel = -1, bool isStartFromZero = false)
        {
            // Sets up the rollup before writing the text, since the rollup picks up the new text
            // with these settings in its LateUpdate.
            RollupAnimationBehaviour rollup = _creditBalance.GetComponentInChildren<RollupAnimationBehaviour>();
            rollup.RollupTime = rollupTime;
            rollup.IsReset = isStartFromZero;
            rollup.IntensityLevel = intensityLevel;
            _creditBalance.text = string.Format("{0:n0}", balance).Replace(",", " ");
        }

        public void StopRollups()
        {
            var rollupAnim = _creditBalance.GetComponentInChildren<RollupAnimationBehaviour>();
            // RollupTime 0 makes the rollup's next frame jump straight to its target.
            rollupAnim.RollupTime = 0;
        }

        public void PiggyFull()
        {
            _piggyFull.SetActive(true);
        }
        private void Start()
        {
            // Player and config must be in GameRoot.Info before this runs; the XP line below needs
            // _gameConfig.
            _player = GameRoot.Info.Player;
            _gameConfig = GameRoot.Info.Config;
            (_piggyButton.transform.parent.gameObject).SetActive(_gameConfig.PiggyBank.Enabled);
            CreditsBalance = _player.Balance;
            PiggyBalance = _player.PiggyBalance;
            UserLevel = _player.Level;
            UserXp = (float)_player.Xp / _gameConfig.GetXpForLevel(_player.Level);
        }

        private IEnumerator SetXpAnimation(float targetXp, float timeAnim = 0)
        {
            var time = 0.0f;
            var waitForEndOfFrame = new WaitForEndOfFrame();

            // A target at or below the bar, including an equal one, restarts the bar from 0 and
            // fills it up to the target.
            if (targetXp <= _progressXP.value)
            {
                _progressXP.value = 0;
            }
            // Step is progress per second; the shine runs only when there is time to animate.
            float step = timeAnim > 0 ? (targetXp - _progressXP.value) / timeAnim : 0;
            if (timeAnim > 0)
            {
                XpShine(GameConstants.LevelProgressAnimationFadeInTime, timeAnim);
            }
            while (time < timeAnim)
            {
                UpdateXP(Mathf.Clamp(_progressXP.value + step * Time.deltaTime, 0, targetXp));
                time += Time.deltaTime;
                yield return waitForEndOfFrame;
            }
            // Setting the target at the end covers a time of 0 and frame rounding.
            UpdateXP(targetXp);
        }

        private void UpdateXP(float value)
        {
            // The shine fill follows the raw value, while the slider is clamped to 0..1 and the
            // label floors it, so 0.999 shows 99%.
            _xpShine.fillAmount = value;
            _progressXP.value = Mathf.Clamp01(value);
            int percent = Mathf.FloorToInt(_progressXP.value * 100);
            _xp.text = string.Format("{0}%", percent);
        }

        private void XpShine(float timeFade, float time)
        {
            if (_xpShineCoroutine != null)
            {
                StopCoroutine(_xpShineCoroutine);
            }
            // Restarting stops any shine still running.
            _xpShineCoroutine = LevelShine(timeFade, time);
            StartCoroutine(_xpShineCoroutine);
        }

        private IEnumerator LevelShine(float timeTransit, float timeAnimation)
        {
            var time = 0.0f;
            var waitForEndOfFrame = new WaitForEndOfFrame();

            // Alpha rises by 1 per timeTransit seconds from its current value, then holds until
            // timeAnimation seconds have passed in total, then falls over the fade-out time.
            float step = timeTransit > 0 ? 1 / timeTransit : 0;
            Color col = _xpShine.color;

            while (time < timeTransit)
            {
                _xpShine.color = new Color(col.r, col.g, col.b, _xpShine.color.a + step * Time.deltaTime);
                time += Time.deltaTime;
                yield return waitForEndOfFrame;
            }

            while (time < timeAnimation)
            {
                time += Time.deltaTime;
                yield return waitForEndOfFrame;
            }

            var timeFadeOut = GameConstants.LevelProgressAnimationFadeOutTime;
            step = timeFadeOut > 0 ? 1 / timeFadeOut : 0;

            while (time >= timeAnimation && time < timeAnimation + timeFadeOut)
            {
                _xpShine.color = new Color(col.r, col.g, col.b, _xpShine.color.a - step * Time.deltaTime);
                time += Time.deltaTime;
                yield return waitForEndOfFrame;
            }

            // Alpha is forced to 0 at the end, so frame rounding never leaves the shine partly
            // visible.
            _xpShine.color = new Color(col.r, col.g, col.b, 0);
        }
    }
}
