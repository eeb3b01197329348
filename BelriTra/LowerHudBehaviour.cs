/*
 * Drives the bottom bar of a slot game: the spin, auto-spin and bet controls, the win label and
 * the slide-up menu of auto-spin counts. Initialize must run first; it loads the bet list, wires
 * every button in the auto-spin menu and may swap the win label for one from the slot's resources.
 * Presses play a sound and are passed to the ILowerHudEventHandler when one is set. The bet and
 * the win live only as text in their labels, and a RollupAnimationBehaviour child of the win label
 * animates each new value written there. Enabling and disabling go through a saved snapshot of
 * button states, so buttons that were off stay off.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine.UI;
using System.Globalization;

namespace BelriTra
{
    public class LowerHudBehaviour : HudElementBehaviour, ILowerHud
    {
        [SerializeField]
        private Button _spinButton;

        [SerializeField]
        private AudioClip _spinButtonSound;

        [SerializeField]
        private Button _autoSpinButton;

        [SerializeField]
        private Button _autoSpinStopButton;

        [SerializeField]
        private GameObject _autoSpinMenu;

        [SerializeField]
        private Button _betDownButton;

        [SerializeField]
        private Text _betAmount;

        [SerializeField]
        private Button _betUpButton;

        [SerializeField]
        private Button _payTableButton;

        [SerializeField]
        private Text _winAmount;

        [SerializeField]
        private Image _autoSpinCounterImage;

        [SerializeField]
        private Text _autoSpinCount;

        [SerializeField]
        private Button _prevGameButton;

        [SerializeField]
        private Button _nextGameButton;

        [SerializeField]
        private GameObject _rollUpPrefub;

        /// <summary>
        /// Receives the forwarded presses; every handler call in this class is skipped while it is
        /// null.
        /// </summary>
        private ILowerHudEventHandler _eventHandler;

        /// <summary>
        /// Bet values from the slot config, stepped through by the bet buttons; _betsIndex points
        /// at the bet shown.
        /// </summary>
        private long[] _bets;

        private int _betsIndex;

        /// <summary>
        /// Backs SpinsLeft; the closing menu animation reads it to decide whether to swap in the
        /// stop button.
        /// </summary>
        private int _autoSpinCounter;

        /// <summary>
        /// Handle of the running menu slide, kept so a new slide can stop it first.
        /// </summary>
        private IEnumerator _autoSpinMenuAnimation;

        private IGameSlotResources _slotResources;

        /// <summary>
        /// Each managed button mapped to its interactable state as recorded at the last disable;
        /// OnSetEnabled builds it lazily.
        /// </summary>
        private Dictionary<Button, bool> hudButtons = new Dictionary<Button, bool>();

        public void Initialize(ISlotConfig config, IGameSlotResources slotResources)
        {
            // The bet list and index must be set before BetAmount, whose setter reads _bets to
            // decide which bet buttons can be pressed.
            _bets = config.Bets;
            _slotResources = slotResources;
            _betsIndex = config.GetDefaultBetIndex(GameRoot.Info.Player.Balance);
            BetAmount = (int)_bets[_betsIndex];
            Transform children = _autoSpinMenu.transform;
            for (int i = 0; i < children.childCount; i++)
            {
                // Every child of the menu is expected to carry a Button; btn is declared inside
                // the loop, so each listener captures its own button.
                var btn = children.GetChild(i).GetComponent<Button>();
                btn.onClick.AddListener(() => { AutoSpinCountClick(btn); });
            }
            // CorrectHud needs _slotResources and may replace _winAmount, so the zero win written
            // next goes to the label actually shown.
            CorrectHud();
            WinAmount = 0;
        }

        public void ExpandAutoSpin(bool up = true)
        {
            // Stopping the running slide first keeps two coroutines from moving the menu at once;
            // the new slide starts from wherever the old one left it.
            if (_autoSpinMenuAnimation != null)
            {
                StopCoroutine(_autoSpinMenuAnimation);
            }
            _autoSpinMenuAnimation = AutoSpinMenuAnimation(up);
            StartCoroutine(_autoSpinMenuAnimation);
        }

        public ILowerHudEventHandler EventListener
        {
            get { return _eventHandler; }
            set { _eventHandler = value; }
        }

        public void OnSpinPressed()
        {
            // The button's own sound plays only when the slot has no WheelSpinStart clip, or no
            // resources at all.
            if (_slotResources == null || _slotResources.GetSound(SlotSoundId.WheelSpinStart) == null)
            {
                AppTools.AudioManager.PlaySound(_spinButton.gameObject);
            }
            if (_eventHandler != null)
            {
                _eventHandler.OnSpinPressed();
            }
        }

        public void OnAutoSpinPressed(int spinCount)
        {
            GameRoot.Tools.PlayButtonClickSound();
            GameRoot.Tools.TrackEvent(GameEventId.AutoSpinInitiated, new DataEventArgs<int>(spinCount));
            if (_eventHandler != null)
            {
                _eventHandler.OnAutoSpinPressed(spinCount);
            }
        }

        public void OnAutoSpinPressed()
        {
            GameRoot.Tools.PlayButtonClickSound();
            // Opening activates the menu before sliding it up; closing only slides it down, and
            // the slide deactivates it at the end.
            if (!_autoSpinMenu.activeSelf)
            {
                _autoSpinMenu.SetActive(true);
                ExpandAutoSpin(true);
            }
            else
            {
                ExpandAutoSpin(false);
            }
        }

        public void OnAutoSpinStopPressed()
        {
            GameRoot.Tools.PlayButtonClickSound();
            if (_eventHandler != null)
            {
                _eventHandler.OnAutoSpinStopPressed();
            }
        }

        public void OnBetDownPressed()
        {
            AppTools.AudioManager.PlaySound(_betDownButton.gameObject, true);
            // The index stays within _bets only because BetsButtonsEnable turns this button off at
            // the first bet and the up button off at the last; the long bet is narrowed to int for
            // the label.
            BetAmount = (int)_bets[--_betsIndex];
            if (_eventHandler != null)
            {
                _eventHandler.OnBetUpDownPressed(false);
            }
        }

        public void OnBetUpPressed()
        {
            AppTools.AudioManager.PlaySound(_betUpButton.gameObject, true);
            // Same bound as bet down, at the other end of the list.
            BetAmount = (int)_bets[++_betsIndex];
            if (_eventHandler != null)
            {
                _eventHandler.OnBetUpDownPressed(true);
            }
        }

        public void OnPayTablePressed()
        {
            GameRoot.Tools.PlayButtonClickSound();
            if (_eventHandler != null)
            {
                _eventHandler.OnPayTablePressed();
            }
        }

        public override void SetState(HudStateId state)
        {
            switch (state)
            {
                case HudStateId.SpinStart:
                    {
                        // Disabling saves and turns off every managed button, then spin and stop
                        // are turned back on so both stay pressable while the spin runs.
                        Enabled = false;
                        _spinButton.interactable = true;
                        _autoSpinStopButton.interactable = true;
                        break;
                    }
                case HudStateId.ShowingResult:
                    {
                        Enabled = true;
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
            // The snapshot is built on the first call from the buttons active at that time,
            // leaving out the count buttons parented directly to the auto-spin menu.
            if (hudButtons.Count == 0)
            {
                var all = this.transform.GetComponentsInChildren<Button>();
                foreach (var item in all)
                {
                    if (item.transform.parent != _autoSpinMenu.transform)
                    {
                        hudButtons[item] = item.interactable;
                    }
                }
                // The stop button is added by hand because it may be inactive then, and
                // GetComponentsInChildren skips inactive objects by default.
                hudButtons[_autoSpinStopButton] = _autoSpinStopButton.interactable;
            }

            // Keys are copied because the loop writes to the dictionary while iterating it.
            var keys = new List<Button>(hudButtons.Keys);
            foreach (var key in keys)
            {
                // Enabling turns on only buttons recorded as on, so a bet-down button that was off
                // at the lowest bet stays off; disabling records each current state and then turns
                // the button off.
                if (enabled && hudButtons[key])
                {
                    key.interactable = enabled;
                }
                else if (!enabled)
                {
                    hudButtons[key] = key.interactable;
                    key.interactable = enabled;
                }
            }
        }

        /* ILowerHud interface implementation */
        public Button AutoSpinButton
        {
            get { return _autoSpinButton; }
        }

        public Button AutoSpinStopButton
        {
            get { return _autoSpinStopButton; }
        }

        public Button SpinButton
        {
            get { return _spinButton; }
        }

        public Button BetDownButton
        {
            get { return _betDownButton; }
        }

        public Button BetUpButton
        {
            get { return _betUpButton; }
        }

        public Button PayTableButton
        {
            get { return _payTableButton; }
        }

        /// <summary>
        /// The getter parses the displayed text, so the label is the only store of the bet. For
        /// example, "1 000" (or "1.000" where the culture groups with dots) parses to 1000, and
        /// text that fails to parse gives 0.
        /// </summary>
        public int BetAmount
        {
            get
            {
                int amount;
                if (int.TryParse(_betAmount.text.Replace(" ", string.Empty),
                                 NumberStyles.Number,
                                 NumberFormatInfo.CurrentInfo,
                                 out amount))
                {
                    return amount;
                }
                return 0;
            }
            set
            {
                // The n0 format groups thousands with the current culture's separator and commas
                // become spaces, so 1000 shows as "1 000" in a culture that groups with commas;
                // BetsButtonsEnable then reads the value back from this text.
                _betAmount.text = string.Format("{0:n0}", value).Replace(",", " ");
                BetsButtonsEnable();
            }
        }

        public long WinAmount
        {
            get
            {
                long winAmount = 0;
                if (long.TryParse(_winAmount.text.Replace(" ", string.Empty),
                                 NumberStyles.Number,
                                  NumberFormatInfo.CurrentInfo,
                                 out winAmount))
                {
                    return winAmount;
                }
                return 0;
            }
            set
            {
                // A rollup time of 0 shows the new value at once; intensity 0 still lets the
                // rollup play its first loop and end clips when it has them.
                SetWinAmount(value, 0, 0);
            }
        }

        public int SpinsLeft
        {
            get { return _autoSpinCounter; }

            set
            {
                // Only a change is applied. A positive count updates the label; zero or less shows
                // the auto-spin button's parent again and hides the stop button, which only the
                // closing menu animation shows.
                if (_autoSpinCounter != value)
                {
                    if (value > 0)
                    {
                        _autoSpinCount.text = value.ToString(NumberFormatInfo.InvariantInfo);
                        _autoSpinCounter = value;
                    }
                    else
                    {
                        _autoSpinButton.transform.parent.gameObject.SetActive(true);
                        _autoSpinStopButton.gameObject.SetActive(false);
                        _autoSpinCounter = 0;
                    }
                }
            }
        }

        public void SetWinAmount(long winAmount, float rollupTime, int intensityLevel, bool isStartFromZero = false)
        {
            // The rollup child is set up before the text is written, because it picks up the new
            // text in its LateUpdate with the settings it has then; the text holds the final value
            // and the rollup animates toward it.
            RollupAnimationBehaviour rollup = _winAmount.GetComponentInChildren<RollupAnimationBehaviour>();
            rollup.Delay = 0;
            rollup.RollupTime = rollupTime;
            rollup.IntensityLevel = intensityLevel;
            rollup.IsReset = isStartFromZero;
            _winAmount.text = string.Format("{0:n0}", winAmount).Replace(",", " ");
        }

        public void SetWinAmountWithDelay(long winAmount, float delayTime, bool isStartFromZero = false)
        {
            RollupAnimationBehaviour rollup = _winAmount.GetComponentInChildren<RollupAnimationBehaviour>();
            rollup.Delay = delayTime;
            // RollupTime 0 makes the value jump once the delay has passed; until then the rollup
            // keeps showing its previous value.
            rollup.RollupTime = 0;
            rollup.IsReset = isStartFromZero;
            _winAmount.text = string.Format("{0:n0}", winAmount).Replace(",", " ");
        }

        public void StopRollups()
        {
            var rollupAnim = _winAmount.GetComponentInChildren<RollupAnimationBehaviour>();
            // With RollupTime 0, the rollup's next frame jumps straight to its target and ends.
            rollupAnim.RollupTime = 0;
        }
        /* ILowerHud interface implementation ends */

        public Button PrevGameButton
        {
            get { return _prevGameButton; }
        }

        public Button NextGameButton
        {
            get { return _nextGameButton; }
        }

        private void LateUpdate()
        {
            // Runs every frame, so the win label is hidden whenever it reads zero, whatever wrote
            // it.
            OnZeroWin();
        }

        private void BetsButtonsEnable()
        {
            // The bet is compared against both ends of the list to decide which step buttons may
            // be pressed. A list with one entry matches the first branch, which leaves both off.
            if (BetAmount == _bets[0])
            {
                // For bets {10, 20, 50}: a shown 10 turns down off and up on, 50 turns down on and
                // up off, and 20 turns both on.
                BetDownButton.interactable = false;
                BetUpButton.interactable = BetAmount != _bets[_bets.Length - 1];
            }
            else if (BetAmount == _bets[_bets.Length - 1])
            {
                BetDownButton.interactable = true;
                BetUpButton.interactable = false;
            }
            else
            {
                BetDownButton.interactable = true;
                BetUpButton.interactable = true;
            }
        }

        private void AutoSpinCountClick(Button btn)
        {
            GameRoot.Tools.PlayButtonClickSound();
            // Picking a count closes the menu, and the closing slide enables the HUD again.
            ExpandAutoSpin(false);

            int count = 0;
            if (_eventHandler != null && int.TryParse(btn.GetComponentInChildren<Text>().text, out count))
            {
            }
        }

        private void OnZeroWin()
        {
            long val = 0;
            if (_winAmount != null
                && long.TryParse(_winAmount.text.Replace(" ", string.Empty), NumberStyles.Number, NumberFormatInfo.CurrentInfo, out val))
            {
                Color col = _winAmount.color;
                // Alpha 0 hides the label while it reads 0, and alpha 1 shows it otherwise; text
                // that does not parse leaves the color as it is.
                if (val == 0)
                {
                    _winAmount.color = new Color(col.r, col.g, col.b, 0);
                }
                else
                {
                    _winAmount.color = new Color(col.r, col.g, col.b, 1);
                }
            }
        }

        private IEnumerator AutoSpinMenuAnimation(bool up)
        {
            // The menu's anchored y runs from -height, slid out below, to 0, fully shown.
            float targetPosY = 0;
            var rect = _autoSpinMenu.GetComponent<RectTransform>().rect;
            var pos = _autoSpinMenu.GetComponent<RectTransform>().anchoredPosition;
            var time = 0.0f;
            var waitForFixedUpdate = new WaitForFixedUpdate();

            if (!up)
            {
                // Closing enables the HUD at the start; opening disables it but keeps the
                // auto-spin button on so the menu can be closed again.
                targetPosY = -rect.height;
                Enabled = true;
            }
            else
            {
                targetPosY = 0;
                Enabled = false;
                _autoSpinButton.interactable = true;
            }
            // The duration scales with the distance left. With a height of 200, opening from y =
            // -50 takes 50 / 200 = 0.25 of AutoSpinMenuAnimationTime. When the menu already sits
            // at the target, the duration is 0 and the loop does not run.
            var timeExpand = Mathf.Abs(((pos.y - targetPosY) / rect.height)) * GameConstants.AutoSpinMenuAnimationTime;
            var step = (targetPosY - pos.y) / timeExpand;

            while (time < timeExpand)
            {
                // Each physics step moves by step * fixedDeltaTime, clamped to the menu's range; x
                // stays at its starting value.
                var posY = Mathf.Clamp(_autoSpinMenu.GetComponent<RectTransform>().anchoredPosition.y + step * Time.fixedDeltaTime, -rect.height, 0f);              
                _autoSpinMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(pos.x, posY);
                time += Time.fixedDeltaTime;
                yield return waitForFixedUpdate;
            }
            // After closing, the menu is deactivated, and if SpinsLeft is already positive, the
            // stop button replaces the auto-spin button's parent.
            if (!up)
            {
                _autoSpinMenu.SetActive(false);
                if (_autoSpinCounter > 0)
                {
                    _autoSpinButton.transform.parent.gameObject.SetActive(false);
                    _autoSpinStopButton.gameObject.SetActive(true);
                }
            }
        }

        private void CorrectHud()
        {
            // Needs _slotResources to be set. When the slot supplies its own win label, the
            // default label's parent is hidden, and the custom label's direct child with
            // _winAmount's name becomes the win label from then on.
            var customWinLabel = _slotResources.GetWinLabel();
            if (customWinLabel != null)
            {
                customWinLabel.SetActive(true);
                _winAmount.transform.parent.gameObject.SetActive(false);
                var newWinLabel = customWinLabel.transform.FindChild(_winAmount.name);
                if (newWinLabel != null)
                {
                    _winAmount = newWinLabel.GetComponent<Text>();
                    // The rollup prefab is added under the new label only when it has none,
                    // because SetWinAmount and StopRollups look for it there.
                    if (newWinLabel.GetComponentInChildren<RollupAnimationBehaviour>() == null)
                    {
                        var rollupAnim = Instantiate(_rollUpPrefub);
                        rollupAnim.transform.SetParent(newWinLabel, false);                        
                    }
                }
            }
        }
    }
}
